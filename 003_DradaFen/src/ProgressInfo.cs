/*
 * Plain holder of a byte progress percentage and a message.
 */
namespace DradaFen
{
    public class ProgressInfo
    {
        public byte Percent = 0;
        public string Message = "";
    }
}
