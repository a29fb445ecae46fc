// A plain stand-in for the Unity host: the editor's animator controller asset with its layers and parameters.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEditor.Animations
{
    public enum AnimatorLayerBlendingMode
    {
        Override
    }

    public class AnimatorControllerLayer
    {
        public string name { get; set; }

        public AnimatorStateMachine stateMachine { get; set; }

        public float defaultWeight { get; set; } = 1f;

        public AnimatorLayerBlendingMode blendingMode { get; set; }

        public bool iKPass { get; set; }

        public int syncedLayerIndex { get; set; } = -1;
    }

    /// <summary>
    /// The parameters it hands out are copies: an edit to one reaches the controller only when
    /// the array is written back.
    /// </summary>
    public class AnimatorController : RuntimeAnimatorController
    {
        private readonly List<AnimatorControllerLayer> _layers = new List<AnimatorControllerLayer>();
        private readonly List<AnimatorControllerParameter> _parameters = new List<AnimatorControllerParameter>();

        public AnimatorControllerLayer[] layers
        {
            get { return _layers.ToArray(); }
        }

        public AnimatorControllerParameter[] parameters
        {
            get { return _parameters.ConvertAll(p => p.Copy()).ToArray(); }
            set
            {
                _parameters.Clear();
                if (value != null)
                    _parameters.AddRange(Array.ConvertAll(value, p => p.Copy()));
            }
        }

        /// <summary>
        /// A new controller has one layer with an empty state machine and is stored as an asset at
        /// the path.
        /// </summary>
        public static AnimatorController CreateAnimatorControllerAtPath(string path)
        {
            var controller = new AnimatorController();
            controller.AddLayer("Base Layer");
            AssetDatabase.CreateAsset(controller, path);
            return controller;
        }

        public void AddLayer(string name)
        {
            _layers.Add(new AnimatorControllerLayer
            {
                name = name,
                stateMachine = new AnimatorStateMachine { name = name }
            });
        }

        public void RemoveLayer(int index)
        {
            _layers.RemoveAt(index);
        }

        public void AddParameter(string name, AnimatorControllerParameterType type)
        {
            _parameters.Add(new AnimatorControllerParameter { name = name, type = type });
        }

        /// <summary>
        /// Parameters are handed out as copies, so the one to remove is found by its name.
        /// </summary>
        public void RemoveParameter(AnimatorControllerParameter parameter)
        {
            int index = _parameters.FindIndex(p => p.name == parameter.name);
            if (index >= 0)
                _parameters.RemoveAt(index);
        }
    }
}
