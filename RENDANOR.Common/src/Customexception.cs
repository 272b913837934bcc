/*
 * An exception that carries a ShowUiMessage flag alongside the message and inner exception; each
 * constructor chains to the three-argument one, and the flag defaults to true, including for the
 * parameterless form.
 */
using System;

namespace RENDANOR.Common
{
    public class CustomException : Exception
    {
        #region Properties

        public bool ShowUiMessage { get; set; }

        #endregion

        #region Constructors

        public CustomException()
            : this("Unknown application exception.", null)
        {
            
        }


        public CustomException(string message, bool showUiMessage = true)
            : this(message, null, showUiMessage)
        {

        }

        public CustomException(string message, Exception innerException, bool showUiMessage = true)
            : base(message, innerException)
        {
            ShowUiMessage = showUiMessage;
        }


        #endregion

        #region Methods

            /// <summary>
            /// Always throws, with the flag set, so the path that shows exceptions can be
            /// exercised.
            /// </summary>
            public static void Test()
            {
                throw new CustomException("Test exception. Don't panic!", true);
            }
            
        #endregion
    }
}
