/*
 * Experiment kinds for the API; only Generic is defined.
 */
namespace JalteVex.Domain
{
    public enum SLTExperimentType
    {
        Generic
    }
}
