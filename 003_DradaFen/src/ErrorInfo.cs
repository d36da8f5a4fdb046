/*
 * Plain holder of an error code, category, source and short and long descriptions.
 */
namespace DradaFen
{
    public class ErrorInfo
    {
        public int Code = 0;
        public byte Category = 0;
        public string Source = "";
        public string ShortDescription = "";
        public string WideDescription = "";
    }
}
