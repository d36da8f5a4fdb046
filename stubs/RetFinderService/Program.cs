// Stand-in for the outside device-finder program RetFinderService.exe: the program itself does
// nothing; its job is the exported RetomFinderClient.
namespace RetFinderService
{
    internal static class Program
    {
        private static void Main()
        {
        }
    }
}
