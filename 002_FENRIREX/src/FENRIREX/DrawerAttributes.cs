/*
 * Attributes that tag classes and members for editor drawing. PropertyReferenceDrawerAttribute
 * holds a flag set choosing which members a drawer lists. Exposed marks members with an optional
 * label and an inspector-hide flag. ViewControllerDescriptor attaches a descriptor string to a
 * class.
 */
using System;

namespace FENRIREX
{
    [AttributeUsage(AttributeTargets.Class)]
    public class PropertyReferenceDrawerAttribute : Attribute
    {
        /// <summary>
        /// Bit flags meant to be combined with |. ShowAll, OnlyInstanceProperties and FENRIREXMode
        /// are unions of the single flags, so each mode can be tested flag by flag.
        /// </summary>
        public enum DisplayMode
        {
            None = 0x0,
            ShowFields = 0x1,
            ShowProperties = 0x2,
            BlockUnityNamespace = 0x4,
            BlockInheritedProperties = 0x8,
            BlockNonExposedProperties = 0x10,
            ShowAll = ShowFields | ShowProperties,
            OnlyInstanceProperties = ShowProperties | BlockInheritedProperties,
            FENRIREXMode = ShowProperties | BlockUnityNamespace | BlockInheritedProperties | BlockNonExposedProperties,
        }

        /// <summary>
        /// Each getter is true only when every bit of its flag is set in displayMode. For example,
        /// OnlyInstanceProperties gives ShowProperties and BlockInheritedProperties true and
        /// ShowFields false.
        /// </summary>
        public bool ShowFields
        {
            get
            {
                return (displayMode & DisplayMode.ShowFields) == DisplayMode.ShowFields;
            }
        }

        public bool ShowProperties
        {
            get
            {
                return (displayMode & DisplayMode.ShowProperties) == DisplayMode.ShowProperties;
            }
        }

        public bool BlockUnityNamespace
        {
            get
            {
                return (displayMode & DisplayMode.BlockUnityNamespace) == DisplayMode.BlockUnityNamespace;
            }
        }

        public bool BlockInheritedProperties
        {
            get
            {
                return (displayMode & DisplayMode.BlockInheritedProperties) == DisplayMode.BlockInheritedProperties;
            }
        }

        public bool BlockNonExposedProperties
        {
            get
            {
                return (displayMode & DisplayMode.BlockNonExposedProperties) == DisplayMode.BlockNonExposedProperties;
            }
        }

        /// <summary>
        /// The only constructor overwrites this default, so each instance uses the mode passed to
        /// it.
        /// </summary>
        DisplayMode displayMode = DisplayMode.ShowAll;

        public PropertyReferenceDrawerAttribute(DisplayMode displayMode)
        {
            this.displayMode = displayMode;
        }
    }

    /// <summary>
    /// Can be applied to properties, fields and methods. The descriptor is empty unless one is
    /// given, and ignoreInInspector is false unless set.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Method)]
    public class Exposed : Attribute
	{
        public readonly bool ignoreInInspector;
		public readonly string exposedDescriptor = string.Empty;

		public Exposed()
		{
			exposedDescriptor = string.Empty;
		}
        public Exposed(string exposedDescriptor)
        {
            this.exposedDescriptor = exposedDescriptor;
        }
        public Exposed(bool ignoreInInspector)
        {
            this.ignoreInInspector = ignoreInInspector;
			exposedDescriptor = string.Empty;
        }
        public Exposed(string exposedDescriptor, bool ignoreInInspector)
        {
            this.ignoreInInspector = ignoreInInspector;
            this.exposedDescriptor = exposedDescriptor;
        }
	}

    /// <summary>
    /// Applies only to classes and carries a single read-only descriptor string.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ViewControllerDescriptor : Attribute
	{
		public readonly string viewControllerDescriptor = string.Empty;
        public ViewControllerDescriptor(string viewControllerDescriptor)
		{
			this.viewControllerDescriptor = viewControllerDescriptor;
		}
	}
}
