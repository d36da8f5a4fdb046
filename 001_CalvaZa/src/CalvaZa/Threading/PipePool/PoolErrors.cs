/*
 * Integer error codes for pipe-pool commands. CastomErrorsStart marks the first custom code.
 */
namespace CalvaZa.Threading.PipePool
{
    public class PoolErrors
    {
        public const int Command_ResultNotResive = 256;

        public const int Command_ErrorSendCommand = 257;

        public const int CastomErrorsStart = 4096;
    }
}
