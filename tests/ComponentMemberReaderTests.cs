using System;
using App.Factories;
using UnityEngine;
using Xunit;

namespace ElvoLia.Tests
{
    public class ComponentMemberReaderTests
    {
        private class Lamp : MonoBehaviour
        {
            private float intensity;
            public float Intensity => intensity;
            public int range;
            [Obsolete] public int oldRange;
            internal string Secret { get { return intensity.ToString(); } }
            public float this[int i] => i;
            private bool b;

            internal bool Lit => b;
        }

        [Fact]
        public void MembersAreTheComponentsOwnReadableOnesCapitalisedDedupedAndSorted()
        {
            var lamp = new GameObject("Lamp").AddComponent<Lamp>();

            // Engine base members (name, tag, transform...) are left out; Behaviour's are the
            // component's; the field "intensity" folds into the property; obsolete members,
            // indexers and non-public getters are dropped.
            Assert.Equal(
                new[] { "B", "Enabled", "Intensity", "IsActiveAndEnabled", "Range" },
                ComponentMemberReader.ReadMemberNames(lamp, "Lamp"));

            Assert.Empty(ComponentMemberReader.ReadMemberNames(lamp, " "));
            Assert.Empty(ComponentMemberReader.ReadMemberNames(null, "Lamp"));
        }
    }
}
