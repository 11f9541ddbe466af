/*
 * Experiment data: a token, a partition, an optional experiment type and untyped custom events.
 */
using System.Collections.Generic;
namespace JalteVex.Domain
{
	public class SLTExperiment
	{
		public SLTExperiment()
		{

		}
		public string Token { get; set; }

		public string Partition { get; set; }

		public SLTExperimentType? ExperimentType { get; set; }

		public IEnumerable<object> CustomEvents { get; set; }
	}
}
