using System;
using System.IO;
using Backend;
using Example;
using Localization;
using UnityEngine.UIElements;
using Xunit;

namespace ElvoLia.Tests
{
    /// <summary>
    /// The start as the example runs it: the editor on a copy of example/Project, the window opened
    /// by its menu item, a prompt typed and submitted to the backend stand-in.
    /// </summary>
    [Collection("Unity editor")]
    public class StartTests
    {
        [Fact]
        public void ATypedPromptBecomesATicketThatReachesTheBackend()
        {
            string project = Path.Combine(Path.GetTempPath(), "elvolia-start-" + Guid.NewGuid().ToString("N"));
            CopyFolder(Path.Combine(Host.RepositoryFolder(), "example", "Project"), project);
            var server = new StandInServer();
            server.Start(0);
            Environment.SetEnvironmentVariable("ELVOLIA_API_URL", server.BaseUrl);
            try
            {
                var host = new Host();
                host.Start(project);
                Assert.NotNull(host.Window);

                host.Submit("make the cube red");
                Assert.True(host.StepUntilIdle());

                Assert.Contains("make the cube red", server.LatestPrompt);
                Assert.Equal(string.Empty, host.Window.rootVisualElement.Q<TextField>(StringTable.ne()).value);
            }
            finally
            {
                Environment.SetEnvironmentVariable("ELVOLIA_API_URL", null);
                server.Stop();
            }
        }

        private static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string folder in Directory.GetDirectories(from))
                CopyFolder(folder, Path.Combine(to, Path.GetFileName(folder)));
        }
    }
}
