// The stand-in phone's console: launches the app, then runs one command per input line.
using System;

namespace StandInDevice
{
    static class Program
    {
        static void Main()
        {
            using (var phone = new Phone())
            {
                Console.Write(phone.Launch());
                Console.Write(Phone.Help);
                string line;
                while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                {
                    Console.Write(phone.Execute(line));
                }
            }
        }
    }
}
