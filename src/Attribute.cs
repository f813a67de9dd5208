/*
 * Holds one name and value pair of strings, set by the constructor and publicly writable
 * afterwards.
 */
using System;

namespace ConfiguradorDalriren
{
    /// <summary>
    /// Simple attribute.
    /// </summary>
    class Attribute
    {
        public string name;
        public string value;

        public Attribute(string n, string v)
        {
            name = n;
            value = v;
        }
    }
}
