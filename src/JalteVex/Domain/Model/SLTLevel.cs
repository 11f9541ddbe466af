using JalteVex.Domain.InternalModel;
using JalteVex.Domain.Model.Matrix;

namespace JalteVex.Domain.Model
{
    /// <summary>
    /// One level of a level collection. Content stays null until RegenerateBoards builds it from
    /// InternalLevelContent.
    /// </summary>
    public class SLTLevel
    {
        public int GlobalIndex { get; set; }

        public int LocalIndex { get; set; }

        public int PackIndex { get; set; }

        public string Version { get; set; }

        /// <summary>
        /// Where the content is downloaded from; a relative address is taken relative to the API
        /// address.
        /// </summary>
        public string ContentUrl { get; set; }

        public SLTInternalLevelContent InternalLevelContent { get; set; }

        public SLTLevelContent Content { get; private set; }

        public void RegenerateBoards()
        {
            if (InternalLevelContent == null)
            {
                Content = null;
                return;
            }

            // The content takes the level's version, so a pooled level can be compared with the
            // versions of a newer level list.
            Content = new SLTLevelContent();
            Content.PropertyObjects = InternalLevelContent.Properties;
            Content.Version = Version;

            foreach (var boardToken in InternalLevelContent.Boards.Keys)
            {
                RegenerateBoard(boardToken);
            }
        }

        /// <summary>
        /// Builds the board afresh from the stored one: every cell exists, assets sit on their layers.
        /// </summary>
        public void RegenerateBoard(string boardToken)
        {
            var board = InternalLevelContent.Boards[boardToken];
            var matrixBoard = new SLTMatrixBoard(board.Rows, board.Cols, board.Layers, board.Properties);

            if (board.Assets != null)
            {
                foreach (var asset in board.Assets)
                {
                    matrixBoard.Cells[asset.Row, asset.Col].SetAssetInstance(asset.Layer, new SLTAssetInstance(asset.Token, asset.Name, asset.AltPositions));
                }
            }

            Content.MatrixBoards[boardToken] = matrixBoard;
        }
    }
}
