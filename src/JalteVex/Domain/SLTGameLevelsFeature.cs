/*
 * Feature subtype that fills Levels on construction by converting the "levels" entry of its
 * Properties through SLTFeatureGenerator.
 */
using System.Collections.Generic;
using JalteVex.Domain.Model;
using JalteVex.Domain.InternalModel;


namespace JalteVex.Domain
{
	public class SLTGameLevelsFeature : SLTFeature
	{
		public SLTGameLevelsFeature(SLTInternalFeature internalFeature) : base(internalFeature)
		{
			// The base constructor has already set Properties here. Levels is null when Properties
			// is null, empty or has no "levels" key.
			GenerateLevelsOutOfProperties();
		}

		/// <summary>levels property</summary>
		public List<SLTLevel> Levels { get; set; }

		/// <summary>
		/// Generates the levels out of properties.
		/// </summary>
		public void GenerateLevelsOutOfProperties()
		{
			Levels = SLTFeatureGenerator.GenerateLevelsOutOfProperties(Properties);
		}
	}
}
