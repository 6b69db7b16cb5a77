/*
 * A company with an integer id, a name and a logo path.
 */
namespace Target.Models
{
    public class Company
    {
        public int ID { get; set; }

        public string Name { get; set; }
        public string Logo { get; set; }
    }
}
