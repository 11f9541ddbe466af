/*
 * Base response shape: a nullable success flag and an error status.
 */
namespace JalteVex.Domain
{
    public class SLTBaseEntity
    {
        public SLTBaseEntity()
        {
        }

        public bool? Success { get; set; }

        public SLTErrorStatus Error { get; set; }
    }
}
