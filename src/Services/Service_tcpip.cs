/*
 * Declares a class with an empty constructor and a static method that accepts any object.
 */
namespace Project_Insert_Data.Services
{
    using System;   
    public class Service_tcpip
    {
        public Service_tcpip()
        {}
        
        public static void tcpipService(object objin)
        {
           try
            { }
           catch (Exception e)
            {
            }
        }
    }
}
