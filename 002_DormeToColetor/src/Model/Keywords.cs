/*
 * Empty model type, held as Instrument's unstored Keywords property.
 */
namespace DormeTo.Coletor.Model
{
    public class Keywords
    {
    }
}
