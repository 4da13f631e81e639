/*
 * Stores the view parameters of a camera: eye, look-at and up vectors, near and far clipping
 * planes, aspect ratio, view angle, angle type and projection type. A new camera starts with new
 * Vertex instances for the three vectors, aspect ratio 1.0, a perspective projection and no far
 * plane.
 */
using QuariNex.Components.CPI;
using QuariNex.Components.Model.Geometry3D;

namespace QuariNex.Components.Model.Visualisation
{
    public class Camera : ICamera
    {
        private double _nearPlane;
        private double? _farPlane;

        private double _angleType;
        private double _viewAngle;
        private Vertex _eye = new Vertex();
        private Vertex _lookat = new Vertex();
        private Vertex _up = new Vertex();
        private double _aspectRatio = 1.0;

        private string _projType = "perspective";

        public Camera() { }

        public Camera(double nearPlane, double farPlane, double aspectRatio, string projType, double viewAngle)
        {
            _nearPlane = nearPlane;
            // This constructor always sets the far plane; the parameterless one leaves it null.
            // Eye, LookAt and Up are not parameters here and keep their new vertices.
            _farPlane = farPlane;
            _aspectRatio = aspectRatio;
            _projType = projType;
            _viewAngle = viewAngle;
        }

        public IVector3D Eye
        {
            get { return _eye; }
            set { _eye = value as Vertex; }
            
        }

        public double ViewAngle
        {
            get { return _viewAngle; }
            set { _viewAngle = value; }
        }

        public IVector3D LookAt
        {
            get { return _lookat; }
            set { _lookat = value as Vertex; }
        }

        public IVector3D Up
        {
            get { return _up; }
            set { _up = value as Vertex; }
        }

        public double NearPlane
        {
            get { return _nearPlane; }
            set { _nearPlane = value; }
        }

        public double? FarPlane
        {
            get { return _farPlane; }
            set { _farPlane = value; }
        }

        public double AspectRatio
        {
            get { return _aspectRatio; }
            set { _aspectRatio = value; }
        }

        /// <summary>
        /// only possible ProjTypes are "perspective" and "orthographic"
        /// default-value: "perspective"
        /// </summary>
        public string ProjType
        {
            get { return _projType; }
            set
            {
                // Null restores the default "perspective"; any non-null string is stored as given.
                if (value == null)
                {
                    _projType = "perspective";
                    return;
                }
                _projType = value;
            }
        }

        public double AngleType
        {
            get { return _angleType; }
            set { _angleType = value; }
        }

        public bool IsValid(QuariNex.Components.CPI.Common.ValidationContext context)
        {
            bool isValid = true; 
            // The first result replaces the initial true; only Eye, LookAt and Up are checked, not
            // the planes, angles or projection type.
            isValid = CPI.CpiValidator.ValidateProperty(this, "Eye", Eye, false, context);
            isValid = isValid & CPI.CpiValidator.ValidateProperty(this, "LookAt", LookAt, false, context);
            isValid = isValid & CPI.CpiValidator.ValidateProperty(this, "Up", Up, false, context);
            
            return isValid;
        }
    }
}
