using System.Collections.Generic;

namespace JalteVex.Domain
{
    /// <summary>
    /// The envelope of every API answer: {"response":[...]}.
    /// </summary>
    public class SLTResponse<T>
    {
        public List<T> Response { get; set; }
    }
}
