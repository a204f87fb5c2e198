/*
 * Counts down a treasure timer each frame and shows the time left as hours, minutes and seconds,
 * or "Ready" once it reaches zero. SetTimer takes minutes and stores seconds; Awake starts a
 * 0.1-minute, that is six-second, countdown.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.Shared.Chrono;

public class TreasureInfo : MonoBehaviour
{
    [SerializeField] private GameObject treasureImage;
    [SerializeField] private GameObject treasureTimer;

    private float timer = 0;
    private float hour = 0;
    private float min = 0;
    private float sec = 0;

    public void UpdateTimer()
    {
        if (timer > 0)
        {
            // Example: 3725.4 seconds left gives hour 1, min 2, sec 5, shown as "01:02:05" because
            // the format places argument 2, the hour, first.
            timer -= Time.deltaTime;
            hour = Mathf.Floor(timer / 3600 % 24);
            min = Mathf.Floor(timer / 60 % 60);
            sec = Mathf.Floor(timer % 60);

            treasureTimer.GetComponent<Text>().text = string.Format("{2:00}:{1:00}:{0:00}", sec, min, hour);
        }
        else
        {
            // Clamped so a frame that overshoots zero does not leave a negative time.
            timer = 0;
            treasureTimer.GetComponent<Text>().text = "Ready";
        }
    }

    // Sets the timer when a treasure box is received. treasureTime time in minutes
    public void SetTimer(float treasureTime)
    {
        float newTime = treasureTime * 60.0f;
        timer = newTime;
    }

    public void SetSprite(Sprite newSprite)
    {
        treasureImage.GetComponent<Image>().sprite = newSprite;
    }

    #region Unity Methods

    void Awake()
    {
        SetTimer(0.1f);
    }

    void Update()
    {
        UpdateTimer();
    }

    #endregion
}
