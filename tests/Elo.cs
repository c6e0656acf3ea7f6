/*
 * Helpers shared by the repository tests: each connection profile gets its own repository URL,
 * providers are created and logged in the way a migration run does it, and temporary files get
 * fresh directories so tests never touch each other's data.
 */
using System;
using System.IO;
using Belveza.ECM.Migration.Common;
using EloixClient.IndexServer;

namespace CYMEVEL.Migration.Common.Tests
{
    /// <summary>A fresh repository on the Index Server stand-in for each test, and temporary files.</summary>
    internal static class Elo
    {
        /// <summary>
        /// The eight random hex digits make the URL, and with it the repository that
        /// IXServer.ForUrl returns, unique to each call.
        /// </summary>
        public static ConnectionProfile NewConnection()
        {
            return new ConnectionProfile
            {
                Name = "Test repository",
                RepositoryURL = "http://localhost:9090/ix-Test" + Guid.NewGuid().ToString("N").Substring(0, 8) + "/ix",
                ELOUserName = "migrator",
                ELOPassword = "secret"
            };
        }

        /// <summary>The provider as a migrator gets it: from the profile, logged in by the licence check.</summary>
        public static ELOIXProvider LoggedIn(ConnectionProfile connection)
        {
            ELOIXProvider provider = (ELOIXProvider)connection.CreateProvider();
            ELOLicenseChecker.CheckLicense(provider);
            return provider;
        }

        public static IXServer Server(ConnectionProfile connection)
        {
            return IXServer.ForUrl(connection.RepositoryURL);
        }

        /// <summary>
        /// Each key becomes a form element with its flag set to true, and the form is then written
        /// through the provider.
        /// </summary>
        public static KeywordingForm WriteMask(IELOProvider provider, string name, params string[] keys)
        {
            KeywordingForm form = new KeywordingForm { FormName = name };
            foreach (string key in keys)
                form.FormElements.Add(new KeywordingFormElement(key, true));
            provider.WriteKeywordingForm(form);
            return form;
        }

        public static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "cymevel-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static string TempFile(string content, string extension = ".pdf")
        {
            // Each file lands in its own new directory, so the fixed name "document" never
            // collides.
            string file = Path.Combine(TempDir(), "document" + extension);
            File.WriteAllText(file, content);
            return file;
        }
    }
}
