/*
 * Declares an empty static helper class with no members.
 */
namespace DormeTo.Coletor.Helpers
{
    public static class Functions
    {
    }
}
