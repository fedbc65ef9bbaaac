/*
 * Empty model type, held as Instrument's unstored Equipments list.
 */
namespace DormeTo.Coletor.Model
{
    public class Equipment
    {
    }
}
