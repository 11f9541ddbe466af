using System.Collections.Generic;
using JalteVex.Domain.InternalModel.Matrix;
using JalteVex.Utils.Json;

namespace JalteVex.Domain.InternalModel
{
    /// <summary>
    /// A level content file: {"version", "properties": {name: {key: value}}, "boards": {token: board}}.
    /// </summary>
    public class SLTInternalLevelContent
    {
        public string Version { get; set; }

        public Dictionary<string, Dictionary<string, object>> Properties { get; set; }

        public Dictionary<string, SLTInternalMatrixBoard> Boards { get; set; }

        /// <summary>
        /// Null for missing or unreadable text.
        /// </summary>
        public static SLTInternalLevelContent Deserialize(string json)
        {
            return SLTNestedDictionaryConverter.Deserialize<SLTInternalLevelContent>(json);
        }
    }
}
