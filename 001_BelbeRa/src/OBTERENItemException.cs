/*
 * Exception whose text is kept in the public NewMessage field, not in Message.
 */
using System;

namespace BelbeRa
{
    public class OBTERENItemException : Exception
    {
        public string NewMessage;
        public OBTERENItemException(string NewMes)
        {
            NewMessage = NewMes;
        }
    }
}
