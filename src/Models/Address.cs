/*
 * Declares a model holding one settable string property, Addr.
 */
namespace Project_Insert_Data.Models
{
    public class Address
    {
        public string Addr { get; set; }
    }
}
