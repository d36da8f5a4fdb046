/*
 * Exposes IsDebug, whose getter returns true in every build.
 */
namespace DranoVan.Windows
{
    public class BuildConstants
    {
        public bool IsDebug
        {
            get
            {
            
                return true;
            }
        }
    }
}
