/*
 * Holds a code and an instrument code; it carries no storage attributes.
 */
namespace DormeTo.Coletor.Model
{
    public class CollectionCreate
    {
        public long Code { get; set; }
        public long CodeInstrument { get; set; } 
    }
}
