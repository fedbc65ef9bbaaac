/*
 * Empty model type with no members, so it carries no data.
 */
namespace DormeTo.Coletor.Model
{
    public class LoadCollection
    {
    }
}
