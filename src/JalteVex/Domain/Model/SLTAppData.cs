using System.Collections.Generic;
using JalteVex.Domain.InternalModel;

namespace JalteVex.Domain.Model
{
    /// <summary>
    /// The answer of getAppData; also the form of the cache and of the shipped default app data.
    /// </summary>
    public class SLTAppData : SLTBaseEntity
    {
        public List<SLTInternalFeature> Features { get; set; }

        public List<SLTExperiment> Experiments { get; set; }
    }
}
