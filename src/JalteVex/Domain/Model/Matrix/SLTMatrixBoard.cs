/*
 * Creates a rows × cols grid and fills every slot with a cell, so lookups never find a null cell.
 * It also keeps the layer tokens and the property objects.
 */
using System.Collections.Generic;

namespace JalteVex.Domain.Model.Matrix
{
    /// <summary>
    /// Cells are [row, col]; every cell exists, empty or not.
    /// </summary>
    public class SLTMatrixBoard
    {
        public SLTMatrixBoard(int rows, int cols, List<string> layerTokens, Dictionary<string, Dictionary<string, object>> propertyObjects)
        {
            Cells = new SLTCell[rows, cols];
            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < cols; col++)
                {
                    // The int indices are stored as the cell's float Row and Col; cell [2,3] gets
                    // Row 2 and Col 3.
                    Cells[row, col] = new SLTCell(row, col);
                }
            }

            // Null lists or maps become empty ones, so callers can iterate them without null
            // checks.
            LayerTokens = layerTokens ?? new List<string>();
            PropertyObjects = propertyObjects ?? new Dictionary<string, Dictionary<string, object>>();
        }

        public SLTCell[,] Cells { get; private set; }

        public Dictionary<string, Dictionary<string, object>> PropertyObjects { get; private set; }

        public List<string> LayerTokens { get; private set; }
    }
}
