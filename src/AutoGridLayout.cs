using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Auto adjust child cell size based on specified column or row count.
/// If auto adjust specified row count, column count will be calculated automatically.
/// If auto adjust specified column count, row count will be calculated automatically.
/// </summary>
[AddComponentMenu("Layout/Auto Grid Layout Group", 152)]
[ExecuteInEditMode]
public class AutoGridLayout : GridLayoutGroup
{
    [SerializeField] private bool isColumn;
    [SerializeField] private int column = 1;
    [SerializeField] private int row = 1;

    [SerializeField] private bool clampChildAspectRatio = true;
    [SerializeField] private float childAspectRatio = 1f;

    public override void CalculateLayoutInputHorizontal()
    {
        base.CalculateLayoutInputHorizontal();

        // Both counts are floats so the division below is not integer division. For example, 7
        // children in 3 columns gives 7 / 3 = 2.33, which rounds up to 3 rows.
        float columnCount = -1;
        float rowCount = -1;

        if (isColumn) // Specified column count
        {
            columnCount = column;
            // A count of zero or less is treated as 1 to avoid dividing by zero.
            if (columnCount <= 0) columnCount = 1;

            rowCount = Mathf.CeilToInt(transform.childCount / columnCount);
        }
        else // Specified row count
        {
            rowCount = row;
            if (rowCount <= 0) rowCount = 1;

            columnCount = Mathf.CeilToInt(transform.childCount / rowCount);
        }

        float parentHeight = rectTransform.rect.height;
        float parentWidth = rectTransform.rect.width;

        // Example: a width of 300 with spacing 10 and no padding over 3 columns leaves 300 - 20 =
        // 280, so each cell is 93.33 wide.
        float height = parentHeight - (spacing.y * (rowCount - 1)) - (padding.top + padding.bottom);
        float width = parentWidth - (spacing.x * (columnCount - 1)) - (padding.right + padding.left);

        Vector2 cellSize = new Vector2(width / columnCount,
                                       height / rowCount);

        // The fixed axis decides the size, and the other axis follows the aspect ratio. With
        // columns fixed, a cell 93.33 wide and a ratio of 1 is also 93.33 tall.
        if (clampChildAspectRatio)
        {
            if (isColumn)
                cellSize.y = childAspectRatio * cellSize.x;
            else
                cellSize.x = childAspectRatio * cellSize.y;
        }

        base.cellSize = cellSize;
    }
}
