/*
 * Entry point that runs the game once and turns any escaping exception into a blocking error
 * message box before the process ends.
 */
using System;
using FreedomQuest.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using System.Threading;

namespace FreedomQuest.Episode101
{
    static class Program
    {
        static void Main(string[] args)
        {
            try
            {
                RunGame(args);
            }
            catch (Exception exception)
            {
                ProcessException(exception);
            }
        }

        private static void RunGame(string[] args)
        {
            // The instance check and the configuration tool run before the game object exists; the
            // using block disposes the game when Run returns.
            HelperFunctions.CheckForMultipleInstances();

            HelperFunctions.RunConfigurationTool(args);

            using (MyGame game = new MyGame())
            {
                game.Run();
            }
        }

        private static void ProcessException(Exception exception)
        {
            string errorMessage = "Please send this error message to support@studio.example\n\n" + exception.ToString();
            // The shown text is cut to at most 255 characters, so a long stack trace loses its
            // tail.
            errorMessage = errorMessage.Substring(0, Math.Min(255, errorMessage.Length));

            IAsyncResult result = Guide.BeginShowMessageBox(
                    PlayerIndex.One,
                    "Game has encountered an error",
                    errorMessage,
                    new string[] { "Return to Xbox 360 Dashboard" },
                    0,
                    MessageBoxIcon.Error,
                    null,
                    null);

            // Polls every 10 milliseconds until the asynchronous message box is dismissed, which
            // keeps Main from returning while the error is on screen.
            while(!result.IsCompleted)
            {
                Thread.Sleep(10);
            }
            Guide.EndShowMessageBox(result);
        }
    }
}
