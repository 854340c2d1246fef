/*
 * Defines the application's own exception type and a helper that joins the messages of an
 * exception chain into one text, one line per exception, outermost first.
 */
using System;
using System.Runtime.Serialization;

namespace ClassEditor
{
    [Serializable]
    internal class ClassEditorException : Exception
    {
        public ClassEditorException()
        {
        }

        public ClassEditorException(string message) : base(message)
        {
        }

        public ClassEditorException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected ClassEditorException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        internal static string GetMessage(Exception ex)
        {
            var message = "";

            // The do-while always includes the outer message; an outer "A" wrapping "B" gives
            // "A\nB\n", with a trailing newline.
            do
            {
                message += string.Concat(ex.Message, "\n");
                ex = ex.InnerException;
            } while (ex != null);

            return message;
        }
    }
}
