// Stand-in for Voxel Busters' string helper (VoxelBusters.Utility) that the game logs errors with.
namespace VoxelBusters.Utility
{
    public static class StringExtensions
    {
        public static string GetPrintableString(this string value) => value ?? "null";
    }
}
