/*
 * Holds a level's content: matrix and canvas boards keyed by string, property object dictionaries
 * and a version string.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using JalteVex.Domain.Model.Canvas;
using JalteVex.Domain.Model.Matrix;

namespace JalteVex.Domain.Model
{
    public class SLTLevelContent
    {
        public SLTLevelContent()
        {

            CanvasBoards = new Dictionary<string, SLTCanvasBoard>();
            MatrixBoards = new Dictionary<string, SLTMatrixBoard>();
        }

        public Dictionary<string, SLTMatrixBoard> MatrixBoards { get; set; }

        public Dictionary<string, SLTCanvasBoard> CanvasBoards { get; set; }

        /// <summary>
        /// The constructor leaves PropertyObjects null, unlike both board dictionaries, so callers
        /// must check it before use.
        /// </summary>
        public Dictionary<string, Dictionary<string, object>> PropertyObjects { get; set; }

        public string Version { get; set; }
    }
}
