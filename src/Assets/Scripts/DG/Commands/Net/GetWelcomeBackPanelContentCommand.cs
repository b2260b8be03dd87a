/*
 * Requests the welcome-back panel content. The constructor that takes a language sends it under
 * the language key and registers the caller's callbacks; the parameterless constructor sends no
 * language. OnSuccess parses the response text into a WelcomeBackPanel.
 */
using UnityEngine;
using Zenrorel.Commands;
using DG.DataStructures;
using Zenrorel.IO;

namespace DG.Commands.Net
{

    public class GetWelcomeBackPanelContentCommand : GameSparksEventCommand
    {
        public GetWelcomeBackPanelContentCommand() : base("GetWelcomeBackPanelContentR")
        {
        }

        public GetWelcomeBackPanelContentCommand(string language, CommandSuccessHandler successHandler, CommandErrorHandler errorHandler) : base("GetWelcomeBackPanelContentR", successHandler, errorHandler)
        {
            SetData(language);
        }

        private void SetData(string language)
        {
            AddStringData("language", language);
        }

        protected override void OnSuccess(CommandResponse response)
        {
            WelcomeBackPanel welcomeBackPanel = StringSerializationAPI.Deserialize<WelcomeBackPanel>(response.OriginalData);            
        }
    }
}
