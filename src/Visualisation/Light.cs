using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.CPI.Core;

namespace QuariNex.Components.Model.Visualisation
{
    /// <summary>
    /// Represents a class for lights.
    /// </summary>
    public class Light : CpiPersistence, ILight
    {
        private int _index;
        private string _name;
        /// <summary>
        /// The color fields are never replaced; the setters copy into them, so references handed
        /// out earlier keep showing the current values.
        /// </summary>
        private Color _diff = new Color();
        private Color _amb = new Color();
        private Color _spec = new Color();
        private bool _off;
        private IPositional _pos;
        private IDirectional _dir;
        private ISpot _spot;

        /// <summary>
        /// Constructs a new object of this class.
        /// </summary>
        public Light()
        {
        }

        /// <summary>
        /// Constructs a new object of this class.
        /// </summary>
        /// <param name="index">
        /// The lights's index.
        /// </param>
        /// <param name="name">
        /// The lights's name.
        /// </param>
        /// <param name="off">
        /// A value indicating whether the light is off(<c>true</c>) or on(<c>false</c>).
        /// </param>
        public Light(int index, string name, bool off)
        {
            _index = index;
            _off = off;
            _name = name;
        }

        /// <summary>
        /// Gets or sets the light's name.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        /// <summary>
        /// Gets or sets the lights's index.
        /// </summary>
        public int Nr
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
            }
        }

        /// <summary>
        /// Gets or sets the a value indicating whether the light is off(<c>true</c>) or on(<c>false</c>).
        /// </summary>
        public bool Off
        {
            get
            {
                return _off;
            }
            set
            {
                _off = value;
            }
        }

        /// <summary>
        /// Gets or sets the color's diffuse part.
        /// </summary>
        public IColor Diff
        {
            get { return _diff; }
            // Copies the color's values instead of keeping the passed instance, so a caller's
            // later changes to it do not reach the light.
            set { _diff.CopyFrom(value); }
        }

        /// <summary>
        /// Gets or sets the color's specular part.
        /// </summary>
        public IColor Spec
        {
            get { return _spec; }
            set { _spec.CopyFrom(value); }
        }

        /// <summary>
        /// Gets or sets the color's ambient part.
        /// </summary>
        public IColor Amb
        {
            get { return _amb; }
            set { _amb.CopyFrom(value); }
        }

        /// <summary>
        /// Gets or sets the spot light.
        /// </summary>
        public ISpot Spot
        {
            get
            {
                return _spot;
            }
            set
            {
                _spot = value;
            }
        }

        /// <summary>
        /// Gets or sets the positioning of the light.
        /// </summary>
        public IPositional Pos
        {
            get
            {
                return _pos;
            }
            set
            {
                _pos = value;
            }
        }

        /// <summary>
        /// Gets or sets the direction of the light.
        /// </summary>
        public IDirectional Dir
        {
            get
            {
                return _dir;
            }
            set
            {
                _dir = value;
            }
        }

        /// <summary>
        /// Checks if the object fulfills all CPI requirements.
        /// </summary>
        public bool IsValid(ValidationContext context)
        {
            var valid = true;

            // Child objects are checked only when the context allows checking the hierarchy; Dir
            // is never validated, and Name and Nr are not checked.
            if (context.CanCheckHierachy)
            {
                if (Amb != null) valid &= Amb.IsValid(context);
                if (Diff != null) valid &= Diff.IsValid(context);
                if (Spec != null) valid &= Spec.IsValid(context);
                if (Pos != null) valid &= Pos.IsValid(context);
                if (Spot != null) valid &= Spot.IsValid(context);
            }

            return valid;
        }
    }
}
