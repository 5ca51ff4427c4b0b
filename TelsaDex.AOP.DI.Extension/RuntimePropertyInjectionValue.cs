/*
 * Carries the settings for one runtime property injection: target type, property name, value,
 * timing and pipeline stage.
 */
using System;
using Microsoft.Practices.Unity.ObjectBuilder;
namespace TelsaDex.AOP.DI.Extension
{
    public class RuntimePropertyInjectionValue
    {
        public Type Type { get; set; }
        public object PropertyValue { get; set; }
        public string Name { get; set; }
        public InjectionLocation Location { get; set; }
        /// <summary>
        /// Defaults to PreCreation unless it is set before the extension initializes.
        /// </summary>
        public UnityBuildStage Stage { get; set; } = UnityBuildStage.PreCreation;
        public enum InjectionLocation
        {
            Pre, Post
        }
    }
}
