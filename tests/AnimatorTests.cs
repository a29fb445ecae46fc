using System.Linq;
using ElvoLia.Animations;
using ElvoLia.Parsing;
using ElvoLia.Tickets;
using Localization;
using UnityEditor;
using UnityEditor.Animations;
using UnityEngine;
using Xunit;

namespace ElvoLia.Tests
{
    /// <summary>
    /// An animation setup's output, parsed by AnimationOutputParser and applied to an
    /// animator controller by the Animations modifications.
    /// </summary>
    [Collection("Unity editor")]
    public class AnimatorTests
    {
        static AnimatorTests()
        {
            TestEditor.Start("animator");
        }

        // Two parameters, three states and three transitions on the base layer.
        private const string Setup = """
            {
              "parameters_ACM": [
                { "deleteThisParam_PM": { "Enabled_BoolC": false, "Value_BoolC": false },
                  "name_PM": { "Enabled_StringC": true, "Value_StringC": "Speed" },
                  "type_PM": { "Enabled_ParameterTypeC": true, "Value_ParameterTypeC": "Float" } },
                { "deleteThisParam_PM": { "Enabled_BoolC": false, "Value_BoolC": false },
                  "name_PM": { "Enabled_StringC": true, "Value_StringC": "Jump" },
                  "type_PM": { "Enabled_ParameterTypeC": true, "Value_ParameterTypeC": "Trigger" } }
              ],
              "layers_ACM": [
                { "layerName_LayerModification": { "Enabled_StringC": true, "Value_StringC": "Base" },
                  "index_LayerModification": 0,
                  "deleteThisLayer_LayerModification": { "Enabled_BoolC": false, "Value_BoolC": false },
                  "defaultStateName_LayerModification": { "Enabled_StringC": true, "Value_StringC": "Idle" },
                  "states_LayerModification": [
                    { "deleteThisState_StateModification": { "Enabled_BoolC": false, "Value_BoolC": false },
                      "stateIdentifier_StateModification": { "Enabled_StringC": true, "Value_StringC": "Jump" },
                      "motionClip_StateModification": { "Enabled_StringC": false, "Value_StringC": "" },
                      "speed_StateModification": { "Enabled_FloatC": false, "Value_FloatC": 1 } },
                    { "deleteThisState_StateModification": { "Enabled_BoolC": false, "Value_BoolC": false },
                      "stateIdentifier_StateModification": { "Enabled_StringC": true, "Value_StringC": "Idle" },
                      "motionClip_StateModification": { "Enabled_StringC": false, "Value_StringC": "" },
                      "speed_StateModification": { "Enabled_FloatC": false, "Value_FloatC": 1 } },
                    { "deleteThisState_StateModification": { "Enabled_BoolC": false, "Value_BoolC": false },
                      "stateIdentifier_StateModification": { "Enabled_StringC": true, "Value_StringC": "Run" },
                      "motionClip_StateModification": { "Enabled_StringC": true, "Value_StringC": "run_clip" },
                      "speed_StateModification": { "Enabled_FloatC": true, "Value_FloatC": 1.5 } }
                  ],
                  "transitions_LayerModification": [
                    { "deleteThisTransition_TM": { "Enabled_BoolC": false, "Value_BoolC": false }, "id_TM": "t1",
                      "displayName_TM": { "Enabled_StringC": false, "Value_StringC": "" },
                      "hasExitTime_TM": { "Enabled_BoolC": true, "Value_BoolC": false },
                      "exitTime_TM": { "Enabled_FloatC": false, "Value_FloatC": 0 },
                      "hasFixedDuration_TM": { "Enabled_BoolC": false, "Value_BoolC": true },
                      "duration_TM": { "Enabled_FloatC": true, "Value_FloatC": 0.1 },
                      "offset_TM": { "Enabled_FloatC": false, "Value_FloatC": 0 },
                      "canTransitionToSelf_TM": { "Enabled_BoolC": false, "Value_BoolC": true },
                      "fromStateName_TM": { "Enabled_StringC": true, "Value_StringC": "Idle" },
                      "toStateName_TM": { "Enabled_StringC": true, "Value_StringC": "Run" },
                      "conditions_TM": [ { "id_CM": "c1",
                        "parameter_CM": { "Enabled_StringC": true, "Value_StringC": "Speed" },
                        "mode_CM": { "Enabled_ConditionModeC": true, "Value_ConditionModeC": "Greater" },
                        "threshold_CM": { "Enabled_FloatC": true, "Value_FloatC": 0.1 } } ] },
                    { "deleteThisTransition_TM": { "Enabled_BoolC": false, "Value_BoolC": false }, "id_TM": "t2",
                      "displayName_TM": { "Enabled_StringC": false, "Value_StringC": "" },
                      "hasExitTime_TM": { "Enabled_BoolC": false, "Value_BoolC": false },
                      "exitTime_TM": { "Enabled_FloatC": false, "Value_FloatC": 0 },
                      "hasFixedDuration_TM": { "Enabled_BoolC": false, "Value_BoolC": true },
                      "duration_TM": { "Enabled_FloatC": false, "Value_FloatC": 0 },
                      "offset_TM": { "Enabled_FloatC": false, "Value_FloatC": 0 },
                      "canTransitionToSelf_TM": { "Enabled_BoolC": false, "Value_BoolC": true },
                      "fromStateName_TM": { "Enabled_StringC": true, "Value_StringC": "Run" },
                      "toStateName_TM": { "Enabled_StringC": true, "Value_StringC": "Idle" },
                      "conditions_TM": [ { "id_CM": "c2",
                        "parameter_CM": { "Enabled_StringC": true, "Value_StringC": "Speed" },
                        "mode_CM": { "Enabled_ConditionModeC": true, "Value_ConditionModeC": "Less" },
                        "threshold_CM": { "Enabled_FloatC": true, "Value_FloatC": 0.1 } } ] },
                    { "deleteThisTransition_TM": { "Enabled_BoolC": false, "Value_BoolC": false }, "id_TM": "t3",
                      "displayName_TM": { "Enabled_StringC": false, "Value_StringC": "" },
                      "hasExitTime_TM": { "Enabled_BoolC": false, "Value_BoolC": false },
                      "exitTime_TM": { "Enabled_FloatC": false, "Value_FloatC": 0 },
                      "hasFixedDuration_TM": { "Enabled_BoolC": false, "Value_BoolC": true },
                      "duration_TM": { "Enabled_FloatC": false, "Value_FloatC": 0 },
                      "offset_TM": { "Enabled_FloatC": false, "Value_FloatC": 0 },
                      "canTransitionToSelf_TM": { "Enabled_BoolC": false, "Value_BoolC": true },
                      "fromStateName_TM": { "Enabled_StringC": true, "Value_StringC": "Idle" },
                      "toStateName_TM": { "Enabled_StringC": true, "Value_StringC": "Jump" },
                      "conditions_TM": [ { "id_CM": "c3",
                        "parameter_CM": { "Enabled_StringC": true, "Value_StringC": "Jump" },
                        "mode_CM": { "Enabled_ConditionModeC": true, "Value_ConditionModeC": "If" },
                        "threshold_CM": { "Enabled_FloatC": false, "Value_FloatC": 0 } } ] }
                  ] }
              ]
            }
            """;

        // Deletes the Jump parameter, renames Run to Sprint, lengthens Idle->Sprint and drops
        // Sprint->Idle; transitions are named by the controller's own "from.to" index.
        private const string Edit = """
            {
              "parameters_ACM": [
                { "deleteThisParam_PM": { "Enabled_BoolC": true, "Value_BoolC": true },
                  "name_PM": { "Enabled_StringC": true, "Value_StringC": "Jump" },
                  "type_PM": { "Enabled_ParameterTypeC": false, "Value_ParameterTypeC": "Trigger" } }
              ],
              "layers_ACM": [
                { "layerName_LayerModification": { "Enabled_StringC": true, "Value_StringC": "Base" },
                  "index_LayerModification": 0,
                  "deleteThisLayer_LayerModification": { "Enabled_BoolC": false, "Value_BoolC": false },
                  "defaultStateName_LayerModification": { "Enabled_StringC": false, "Value_StringC": "" },
                  "states_LayerModification": [
                    { "deleteThisState_StateModification": { "Enabled_BoolC": false, "Value_BoolC": false },
                      "stateIdentifier_StateModification": { "Enabled_StringC": true, "Value_StringC": "Run" },
                      "renamedStateName_StateModification": { "Enabled_StringC": true, "Value_StringC": "Sprint" },
                      "motionClip_StateModification": { "Enabled_StringC": false, "Value_StringC": "" },
                      "speed_StateModification": { "Enabled_FloatC": false, "Value_FloatC": 1 } }
                  ],
                  "transitions_LayerModification": [
                    { "deleteThisTransition_TM": { "Enabled_BoolC": false, "Value_BoolC": false }, "id_TM": "Idle.Sprint",
                      "displayName_TM": { "Enabled_StringC": false, "Value_StringC": "" },
                      "hasExitTime_TM": { "Enabled_BoolC": false, "Value_BoolC": false },
                      "exitTime_TM": { "Enabled_FloatC": false, "Value_FloatC": 0 },
                      "hasFixedDuration_TM": { "Enabled_BoolC": false, "Value_BoolC": true },
                      "duration_TM": { "Enabled_FloatC": true, "Value_FloatC": 0.5 },
                      "offset_TM": { "Enabled_FloatC": false, "Value_FloatC": 0 },
                      "canTransitionToSelf_TM": { "Enabled_BoolC": false, "Value_BoolC": true },
                      "fromStateName_TM": { "Enabled_StringC": false, "Value_StringC": "" },
                      "toStateName_TM": { "Enabled_StringC": false, "Value_StringC": "" },
                      "conditions_TM": [] },
                    { "deleteThisTransition_TM": { "Enabled_BoolC": true, "Value_BoolC": true }, "id_TM": "Sprint.Idle",
                      "displayName_TM": { "Enabled_StringC": false, "Value_StringC": "" },
                      "hasExitTime_TM": { "Enabled_BoolC": false, "Value_BoolC": false },
                      "exitTime_TM": { "Enabled_FloatC": false, "Value_FloatC": 0 },
                      "hasFixedDuration_TM": { "Enabled_BoolC": false, "Value_BoolC": true },
                      "duration_TM": { "Enabled_FloatC": false, "Value_FloatC": 0 },
                      "offset_TM": { "Enabled_FloatC": false, "Value_FloatC": 0 },
                      "canTransitionToSelf_TM": { "Enabled_BoolC": false, "Value_BoolC": true },
                      "fromStateName_TM": { "Enabled_StringC": false, "Value_StringC": "" },
                      "toStateName_TM": { "Enabled_StringC": false, "Value_StringC": "" },
                      "conditions_TM": [] }
                  ] }
              ]
            }
            """;

        // Within one edit, deletes the Jump condition of Idle->Jump and the Run->Idle transition,
        // then adds each again under the same id.
        private const string DeleteAndReuse = """
            {
              "layers_ACM": [
                { "layerName_LayerModification": { "Enabled_StringC": true, "Value_StringC": "Base" },
                  "index_LayerModification": 0,
                  "deleteThisLayer_LayerModification": { "Enabled_BoolC": false, "Value_BoolC": false },
                  "defaultStateName_LayerModification": { "Enabled_StringC": false, "Value_StringC": "" },
                  "transitions_LayerModification": [
                    { "deleteThisTransition_TM": { "Enabled_BoolC": false, "Value_BoolC": false }, "id_TM": "Idle.Jump",
                      "displayName_TM": { "Enabled_StringC": false, "Value_StringC": "" },
                      "hasExitTime_TM": { "Enabled_BoolC": false, "Value_BoolC": false },
                      "exitTime_TM": { "Enabled_FloatC": false, "Value_FloatC": 0 },
                      "hasFixedDuration_TM": { "Enabled_BoolC": false, "Value_BoolC": true },
                      "duration_TM": { "Enabled_FloatC": false, "Value_FloatC": 0 },
                      "offset_TM": { "Enabled_FloatC": false, "Value_FloatC": 0 },
                      "canTransitionToSelf_TM": { "Enabled_BoolC": false, "Value_BoolC": true },
                      "fromStateName_TM": { "Enabled_StringC": false, "Value_StringC": "" },
                      "toStateName_TM": { "Enabled_StringC": false, "Value_StringC": "" },
                      "conditions_TM": [
                        { "id_CM": "Jump = Equal true", "deleteThisCondition_CM": { "Enabled_BoolC": true, "Value_BoolC": true } },
                        { "id_CM": "Jump = Equal true",
                          "parameter_CM": { "Enabled_StringC": true, "Value_StringC": "Jump" },
                          "mode_CM": { "Enabled_ConditionModeC": true, "Value_ConditionModeC": "IfNot" } } ] },
                    { "deleteThisTransition_TM": { "Enabled_BoolC": true, "Value_BoolC": true }, "id_TM": "Run.Idle",
                      "displayName_TM": { "Enabled_StringC": false, "Value_StringC": "" },
                      "hasExitTime_TM": { "Enabled_BoolC": false, "Value_BoolC": false },
                      "exitTime_TM": { "Enabled_FloatC": false, "Value_FloatC": 0 },
                      "hasFixedDuration_TM": { "Enabled_BoolC": false, "Value_BoolC": true },
                      "duration_TM": { "Enabled_FloatC": false, "Value_FloatC": 0 },
                      "offset_TM": { "Enabled_FloatC": false, "Value_FloatC": 0 },
                      "canTransitionToSelf_TM": { "Enabled_BoolC": false, "Value_BoolC": true },
                      "fromStateName_TM": { "Enabled_StringC": false, "Value_StringC": "" },
                      "toStateName_TM": { "Enabled_StringC": false, "Value_StringC": "" },
                      "conditions_TM": [] },
                    { "deleteThisTransition_TM": { "Enabled_BoolC": false, "Value_BoolC": false }, "id_TM": "Run.Idle",
                      "displayName_TM": { "Enabled_StringC": false, "Value_StringC": "" },
                      "hasExitTime_TM": { "Enabled_BoolC": false, "Value_BoolC": false },
                      "exitTime_TM": { "Enabled_FloatC": false, "Value_FloatC": 0 },
                      "hasFixedDuration_TM": { "Enabled_BoolC": false, "Value_BoolC": true },
                      "duration_TM": { "Enabled_FloatC": true, "Value_FloatC": 0.3 },
                      "offset_TM": { "Enabled_FloatC": false, "Value_FloatC": 0 },
                      "canTransitionToSelf_TM": { "Enabled_BoolC": false, "Value_BoolC": true },
                      "fromStateName_TM": { "Enabled_StringC": true, "Value_StringC": "Run" },
                      "toStateName_TM": { "Enabled_StringC": true, "Value_StringC": "Idle" },
                      "conditions_TM": [] }
                  ] }
              ]
            }
            """;

        // An any-state transition to Jump, named by an id the controller's index does not use.
        private static string AnyStateToJump() => $$"""
            {
              "layers_ACM": [
                { "layerName_LayerModification": { "Enabled_StringC": true, "Value_StringC": "Base" },
                  "index_LayerModification": 0,
                  "deleteThisLayer_LayerModification": { "Enabled_BoolC": false, "Value_BoolC": false },
                  "defaultStateName_LayerModification": { "Enabled_StringC": false, "Value_StringC": "" },
                  "transitions_LayerModification": [
                    { "deleteThisTransition_TM": { "Enabled_BoolC": false, "Value_BoolC": false }, "id_TM": "toJump",
                      "displayName_TM": { "Enabled_StringC": false, "Value_StringC": "" },
                      "hasExitTime_TM": { "Enabled_BoolC": false, "Value_BoolC": false },
                      "exitTime_TM": { "Enabled_FloatC": false, "Value_FloatC": 0 },
                      "hasFixedDuration_TM": { "Enabled_BoolC": false, "Value_BoolC": true },
                      "duration_TM": { "Enabled_FloatC": false, "Value_FloatC": 0 },
                      "offset_TM": { "Enabled_FloatC": false, "Value_FloatC": 0 },
                      "canTransitionToSelf_TM": { "Enabled_BoolC": false, "Value_BoolC": true },
                      "fromStateName_TM": { "Enabled_StringC": true, "Value_StringC": "{{StringTable.YX()}}" },
                      "toStateName_TM": { "Enabled_StringC": true, "Value_StringC": "Jump" },
                      "conditions_TM": [] }
                  ] }
              ]
            }
            """;

        private static AnimatorController CreateFromSetup(string path)
        {
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(Application.dataPath, "AnimatorTests"));
            var controller = AnimatorController.CreateAnimatorControllerAtPath(path);
            var (modification, _) = AnimationOutputParser.DeserializeModification(Setup);
            Assert.True(modification.Apply(controller, new NimbleRegistry()));
            return controller;
        }

        private static AnimatorState State(AnimatorController controller, string name)
            => controller.layers[0].stateMachine.states.Single(s => s.state.name == name).state;

        [Fact]
        public void SetupCreatesParametersStatesAndTransitions()
        {
            var controller = CreateFromSetup("Assets/AnimatorTests/Setup.controller");

            Assert.Same(controller, AssetDatabase.LoadAssetAtPath<AnimatorController>("Assets/AnimatorTests/Setup.controller"));
            Assert.Equal(new[] { ("Speed", AnimatorControllerParameterType.Float), ("Jump", AnimatorControllerParameterType.Trigger) },
                controller.parameters.Select(p => (p.name, p.type)));

            var machine = controller.layers[0].stateMachine;
            Assert.Equal(new[] { "Jump", "Idle", "Run" }, machine.states.Select(s => s.state.name));
            Assert.Same(State(controller, "Idle"), machine.defaultState);
            Assert.Equal(1.5f, State(controller, "Run").speed);

            var idleToRun = State(controller, "Idle").transitions.Single(t => t.destinationState.name == "Run");
            Assert.False(idleToRun.hasExitTime);
            Assert.Equal(0.1f, idleToRun.duration);
            var condition = Assert.Single(idleToRun.conditions);
            Assert.Equal(("Speed", AnimatorConditionMode.Greater, 0.1f), (condition.parameter, condition.mode, condition.threshold));
            Assert.Equal(AnimatorConditionMode.Less, Assert.Single(Assert.Single(State(controller, "Run").transitions).conditions).mode);

            // The clip a state names is planned as an asset to fetch.
            Assert.Equal(new[] { "run_clip" }, AnimationOutputParser.ExtractFilenameFromFOUT(Setup).fileNames);
        }

        [Fact]
        public void DumpDescribesTheController()
        {
            var dump = AnimatorExport.AnimatorControllerDumper.DumpController(CreateFromSetup("Assets/AnimatorTests/Dump.controller"), false);

            Assert.Contains("    State * = Idle\n      to Idle / Run {HasExitTime=false, Duration=0.1\n        if Speed > 0.1\n", dump.Replace("\r\n", "\n"));
            Assert.EndsWith("Parameters:\nSpeed = Float\nJump = Trigger\n", dump.Replace("\r\n", "\n"));
        }

        [Fact]
        public void EditChangesAnExistingControllerAndStripsDeletedParameters()
        {
            var controller = CreateFromSetup("Assets/AnimatorTests/Edit.controller");
            var run = State(controller, "Run");

            var (edit, _) = AnimationOutputParser.DeserializeModification(Edit);
            Assert.True(edit.Apply(controller, new NimbleRegistry()));

            Assert.Equal(new[] { "Speed" }, controller.parameters.Select(p => p.name));
            Assert.Same(run, State(controller, "Sprint"));
            Assert.Empty(run.transitions);
            var idle = State(controller, "Idle");
            Assert.Equal(0.5f, idle.transitions.Single(t => t.destinationState == run).duration);
            Assert.Empty(idle.transitions.Single(t => t.destinationState.name == "Jump").conditions);
        }

        /// <summary>
        /// A condition or transition deleted earlier in an edit can be added again under the same
        /// id later in that edit.
        /// </summary>
        [Fact]
        public void DeletedIdsCanBeReusedInTheSameEdit()
        {
            var controller = CreateFromSetup("Assets/AnimatorTests/Reuse.controller");

            var (edit, _) = AnimationOutputParser.DeserializeModification(DeleteAndReuse);
            Assert.True(edit.Apply(controller, new NimbleRegistry()));

            var condition = Assert.Single(State(controller, "Idle").transitions.Single(t => t.destinationState.name == "Jump").conditions);
            Assert.Equal(("Jump", AnimatorConditionMode.IfNot), (condition.parameter, condition.mode));
            var runToIdle = Assert.Single(State(controller, "Run").transitions);
            Assert.Equal(("Idle", 0.3f), (runToIdle.destinationState.name, runToIdle.duration));
        }

        /// <summary>
        /// Applying an any-state transition again reuses the any-state transition to the same state.
        /// </summary>
        [Fact]
        public void AnyStateTransitionAppliedTwiceStaysSingle()
        {
            var controller = CreateFromSetup("Assets/AnimatorTests/AnyState.controller");

            var (edit, _) = AnimationOutputParser.DeserializeModification(AnyStateToJump());
            Assert.True(edit.Apply(controller, new NimbleRegistry()));
            Assert.True(edit.Apply(controller, new NimbleRegistry()));

            Assert.Same(State(controller, "Jump"), Assert.Single(controller.layers[0].stateMachine.anyStateTransitions).destinationState);
        }
    }
}
