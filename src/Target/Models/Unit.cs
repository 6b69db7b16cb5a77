/*
 * A measurement unit with an integer id and a name.
 */
namespace Target.Models
{
    public class Unit
    {
        public int ID { get; set; }

        public string Name { get; set; }
    }
}
