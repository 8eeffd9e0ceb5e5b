namespace Fenlalio.CommonLibrary.Common.Helpers
{
    using System;
    using System.Text;

    public static class ExceptionHelper
    {
        /// <summary>
        /// Returns the message of the exception and of each inner exception, then the stack trace
        /// </summary>
        public static string GetAllMessagesAndStackTrace(this Exception ex)
        {
            var messages = new StringBuilder();
            // Walks from the outermost exception inward, one line per message, so a chain of two
            // gives two lines.
            for (var current = ex; current != null; current = current.InnerException)
                messages.AppendLine(current.Message);

            // Only the outermost stack trace is added. It is empty for an exception that was never
            // thrown.
            return messages.Append(ex.StackTrace).ToString();
        }
    }
}
