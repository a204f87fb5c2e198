using UnityEngine;

public static class FloatArrayExtensions
{
    /// <summary>
    /// Treats the array as evenly spaced samples over t from 0 to 1 and interpolates linearly. For
    /// example, {0, 10, 20} at t = 0.75 gives 15. A t outside 0..1 returns the nearer end value.
    /// </summary>
    public static float Sample(this float[] fArr, float t)
    {
        int qty = fArr.Length;
        if (qty == 0)
        {
            Debug.LogError("Unable to sample array - it has no elements.");
            return 0f;
        }
        if (qty == 1)
        {
            return fArr[0];
        }
        //Find indicies we are going to interpolate between
        float findex = t * (qty - 1);
        int idA = Mathf.FloorToInt(findex);
        int idB = Mathf.FloorToInt(findex + 1f);
        if (idB >= qty)  //When the index lands directly on an integer, it knocks sending idA and idB to the same index.
        {
            return fArr[qty - 1];
        }
        if (idA < 0)     //Prevents floating point errors that sometimes push the index outside the array.
        {
            return fArr[0];
        }
        return Mathf.Lerp(fArr[idA], fArr[idB], findex - idA); //Interpolate the result
    }
}
