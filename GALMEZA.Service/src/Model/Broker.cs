/*
 * Broker entry pairing a level number with a code and name.
 */
namespace GALMEZA.Service.Model
{
    public class Broker
    {
        public int Level { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
