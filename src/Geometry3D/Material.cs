/*
 * Describes the surface appearance of 3D objects: three colors, transparency, shininess, a texture
 * id, a texture file name and free-form render data. Every constructor reaches Init, so the three
 * color objects exist once construction ends. The color setters copy into those instances instead
 * of replacing them, so references returned by the getters stay live. IsEqual compares appearance
 * values only. IsValid checks the base object, then the colors when hierarchy checks are allowed,
 * then the texture file name.
 */
using Model = QuariNex.Components.Model;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.CPI;
using QuariNex.Components.Model.Visualisation;
using QuariNex.Components.CPI.Common;

namespace QuariNex.Components.Model.Geometry3D {
    public class Material : CpiObject, IMaterial {
        public Material() {
            Init();
        }

        public Material(IInitializer initializer) : this(initializer.Id, initializer.Name) {
        }

        public Material(string id, string name)
            : base(id, name) {
            Init();
        }

        protected Model.Visualisation.Color _ambient;
        /// <summary>
        /// Gets the front ambient color.
        /// </summary>
        public IColor Ambient {
            get { return _ambient; }
            // CopyFrom writes into the existing color. A caller holding the IColor returned by the
            // getter sees the change, and the object passed in is not stored.
            set { _ambient.CopyFrom(value); }
        }

        protected Model.Visualisation.Color _diffuse;
        /// <summary>
        /// Gets the front diffuse color.
        /// </summary>
        public IColor Diffuse {
            get { return _diffuse; }
            set { _diffuse.CopyFrom(value); }
        }

        protected Model.Visualisation.Color _specular;
        /// <summary>
        /// Gets the front specular color.
        /// </summary>
        public IColor Specular {
            get { return _specular; }
            set { _specular.CopyFrom(value); }
        }


        /// <summary>
        /// Texture id. Within this class it is set only by Init and read only by IsEqual, and it
        /// has no public accessor.
        /// </summary>
        protected uint _texture;

        /// <summary>
        /// Gets the transparency of the material between 0 and 1.
        /// </summary>
        public float Transparency { get; set; }

        /// <summary>
        /// Gets the shininess of the material.
        /// </summary>
        public float Shininess { get; set; }

        protected string _texture_filename = string.Empty;
        /// <summary>
        /// Gets the name of the file where the texture was loaded from.
        /// </summary>
        public string TextureFilename {
            get { return _texture_filename; }
            set { _texture_filename = value; }
        }
        public string RenderData { get; set; }

        /// <summary>
        /// Changes only the R, G and B components of the existing ambient color; any other
        /// component is left as it was.
        /// </summary>
        public void SetAmbient(byte r, byte g, byte b) {
            _ambient.R = r;
            _ambient.G = g;
            _ambient.B = b;
        }

        public void SetDiffuse(byte r, byte g, byte b) {
            _diffuse.R = r;
            _diffuse.G = g;
            _diffuse.B = b;
        }

        /// <summary>
        /// Compares exactly: the floats must be equal, so 0.1f and 0.1000001f differ.
        /// TextureFilename, RenderData, ID and name are not compared, so two materials with
        /// different texture files can still be equal.
        /// </summary>
        public bool IsEqual(Material material) {
            if (material == null) {
                return false;
            }
            if (_texture != material._texture) {
                return false;
            }

            if (Transparency != material.Transparency) {
                return false;
            }

            if (Shininess != material.Shininess) {
                return false;
            }

            if (!_ambient.IsEqual(material._ambient)) {
                return false;
            }

            if (!_diffuse.IsEqual(material._diffuse)) {
                return false;
            }

            if (!_specular.IsEqual(material._specular)) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// &amp;= evaluates every right-hand call even after a failure, so all three colors and the
        /// file name are still checked.
        /// </summary>
        public override bool IsValid(ValidationContext context) {
            bool allValid = base.IsValid(context, 255);

            if (context.CanCheckHierachy) {
                if (Ambient != null) { allValid &= Ambient.IsValid(context); }
                if (Diffuse != null) { allValid &= Diffuse.IsValid(context); }
                if (Specular != null) { allValid &= Specular.IsValid(context); }
            }

            allValid &= CpiValidator.ValidateProperty(this, "TextureFilename", TextureFilename, 255, true, context);

            return allValid;
        }

        /// <summary>
        /// Holds the defaults. Calling Init again would replace the color instances that earlier
        /// getters returned, so previously handed-out references would stop tracking the material.
        /// </summary>
        protected void Init() {
            _texture = 0;
            Transparency = 0f;
            Shininess = 0f;
            _ambient = new Model.Visualisation.Color(0, 255, 255, 1f);
            _specular = new Model.Visualisation.Color(255, 255, 255, 1f);
            _diffuse = new Model.Visualisation.Color(0, 255, 255, 1f);
        }
    }
}
