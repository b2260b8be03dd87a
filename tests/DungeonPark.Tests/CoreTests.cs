using System;
using System.Collections.Generic;
using DG.Commands.Base;
using DG.Core;
using DG.Model;
using UnityEngine;
using Xunit;
using Zenrorel.Commands;

namespace DungeonPark.Tests
{
    public class CoreTests
    {
        /// <summary>
        /// xUnit builds a new instance for every fact, so each test starts on a reset host.
        /// </summary>
        public CoreTests()
        {
            Host.Reset();
        }

        [Fact]
        public void DataManagerRegistersEachModelTypeOnceAndOutlivesSceneLoads()
        {
            // An empty scene, registered only so that LoadLevel has a scene to load.
            Host.RegisterScene("Next", () => { });
            DataManager manager = DataManager.Instance;
            manager.Set<ServerModel>();
            ServerModel model = manager.Get<ServerModel>();

            Assert.NotNull(model);
            Assert.Null(manager.Get<ConfigModel>());
            Exception e = Assert.Throws<Exception>(() => manager.Set<ServerModel>());
            Assert.Equal("Model Type DG.Model.ServerModel Already Exists", e.Message);

            // The load happens during the stepped frame, and the same manager and model must
            // survive it.
            Application.LoadLevel("Next");
            Host.Step();

            Assert.Same(manager, DataManager.Instance);
            Assert.Same(model, DataManager.Instance.Get<ServerModel>());
        }

        // A command that completes on the frame after it was executed, as server answers do.
        private class NextFrameCommand : ICommand
        {
            private readonly string name;
            private readonly List<string> executed;

            public NextFrameCommand(string name, List<string> executed)
            {
                this.name = name;
                this.executed = executed;
            }

            public event EventHandler Completed;

            public void Execute()
            {
                executed.Add(name);
                // Completed is deferred with Host.Later, so the stack can move on only at the next
                // Host.Step, never inside Execute.
                Host.Later(() => Completed(this, EventArgs.Empty));
            }
        }

        [Fact]
        public void CommandStackRunsItsCommandsOneAfterAnotherThenCompletes()
        {
            var executed = new List<string>();
            var stack = new CommandStack();
            stack.Add(new NextFrameCommand("config", executed));
            stack.Add(new NextFrameCommand("data", executed));
            stack.Add(new NextFrameCommand("save", executed));
            int completions = 0;
            stack.Complete += (sender, e) => completions++;

            // Only the first command runs at once; each later step completes the running command
            // and starts the next one.
            stack.Execute();
            Assert.Equal(new[] { "config" }, executed);

            Host.Step();
            Assert.Equal(new[] { "config", "data" }, executed);

            Host.Step();
            Assert.Equal(new[] { "config", "data", "save" }, executed);
            Assert.Equal(0, completions);

            // On the third step "save" completes, and Complete is raised exactly once.
            Host.Step();
            Assert.Equal(1, completions);
        }
    }
}
