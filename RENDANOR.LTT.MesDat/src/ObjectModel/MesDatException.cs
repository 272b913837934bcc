/*
 * Exception type that carries a message and, in the second constructor, the inner exception that
 * caused it.
 */
using System;

namespace RENDANOR.LTT.MesDat.ObjectModel
{
    public class MesDatException : Exception
    {
        public MesDatException(string message)
            : base(message)
        { }

        public MesDatException(string message, Exception ex)
            : base (message, ex)
        { }
    }
}
