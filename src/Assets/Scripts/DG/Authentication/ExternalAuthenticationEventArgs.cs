using System;

namespace DG.Authentication
{
    /// <summary>
    /// The platform a sign-in, a failed sign-in or a sign-out is about.
    /// </summary>
    public class ExternalAuthenticationEventArgs : EventArgs
    {
        public ExternalAuthenticationEventArgs(ExternalPlatform platform)
        {
            Platform = platform;
        }

        public ExternalPlatform Platform { get; private set; }
    }
}
