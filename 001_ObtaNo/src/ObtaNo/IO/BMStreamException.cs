/*
 * Exception carrying an integer type code; ReadObject throws it with UNDEFINED_TYPE for an
 * unregistered type id.
 */
using System;

namespace ObtaNo.IO
{
    public class BMStreamException : Exception
    {
        public static int UNDEFINED_TYPE = 1;

        public int type;

        public BMStreamException(int type, string message) : base(message)
        {
            this.type = type;
        }
    }
}
