using System;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.Util;
using QuariNex.Components.Util.Geometry3D;

namespace QuariNex.Components.Model.Geometry3D
{
    /// <summary>
    /// Container object with its plain properties, covered contents & location.
    /// </summary>
    public class Container : CPI.Container
    {
        private Point _translate;
        private Point _scale;
        /// <summary>
        /// The bounding box is null until UpdateBoundingBox is first called, and ClearBoundingBox
        /// sets it to null again.
        /// </summary>
        private BoundingBox _bb;
        private OOBB _oobb;
        private OOBBxy _oobbxy;

        /// <summary>
        /// Initialize container with given id.
        /// </summary>
        /// <param name="id"></param>
        public Container(string id) : base(id, "")
        {
            Init();
        }

        /// <summary>
        /// Initialize container with given id and name.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
		public Container(string id, string name) : base(id, name)
        {
            Init();
        }

        /// <summary>
        /// Initialize container with given id, name and unit.
        /// </summary>
        /// <param name="id">Identifier of container</param>
        /// <param name="name">Name of the container</param>
        /// <param name="unit">Unit object refers to</param>
		public Container(string id, string name, EUnit unit) : base(id, name, unit)
        {
            Init();
        }

        /// <summary>
        /// Unit parsing is repeated here because this constructor chains to the id/name overload,
        /// not to the base IInitializer constructor.
        /// </summary>
        public Container(IInitializer initObj) : this(initObj.Id, initObj.Name)
        {
            if (!String.IsNullOrEmpty(initObj.Unit))
            {
                _unit = (QuariNex.Components.Util.EUnit)Enum.Parse(typeof(QuariNex.Components.Util.EUnit), initObj.Unit);
            }
        }

        #region IContainer Members

        /// <summary>
        /// Optimized OOBB.
        /// </summary>
        public override IOOBB OptOBB
        {
            get
            {
                return _oobb;
            }
            set
            {
                // A value that is not an OOBB is stored as null, not rejected.
                _oobb = value as OOBB;
            }
        }

        /// <summary>
        /// Optimized OOBB (xy plane).
        /// </summary>
        public override IOOBBxy OptOBBxy
        {
            get
            {
                return _oobbxy;
            }
            set
            {
                _oobbxy = value as OOBBxy;
            }
        }

        #endregion

        /// <summary>
        /// Bounding box property
        /// </summary>
        public BoundingBox BoundingBox
        {
            get
            {
                return _bb;
            }
        }

        /// <summary>
        /// Translation in x-direction.
        /// </summary>
        public double TranslateX
        {
            get
            {
                return _translate.X;
            }
            set
            {
                _translate.X = value;
            }
        }

        /// <summary>
        /// Translation in y-direction.
        /// </summary>
        public double TranslateY
        {
            get
            {
                return _translate.Y;
            }
            set
            {
                _translate.Y = value;
            }
        }

        /// <summary>
        /// Translation in z-direction.
        /// </summary>
        public double TranslateZ
        {
            get
            {
                return _translate.Z;
            }
            set
            {
                _translate.Z = value;
            }
        }

        /// <summary>
        /// Scaling in x-direction.
        /// </summary>
        public double ScaleX
        {
            get
            {
                return _scale.X;
            }
            set
            {
                _scale.X = value;
            }
        }

        /// <summary>
        /// Scaling in y-direction.
        /// </summary>
        public double ScaleY
        {
            get
            {
                return _scale.Y;
            }
            set
            {
                _scale.Y = value;
            }
        }

        /// <summary>
        /// Scaling in z-direction.
        /// </summary>
        public double ScaleZ
        {
            get
            {
                return _scale.Z;
            }
            set
            {
                _scale.Z = value;
            }
        }

        public override bool IsEmpty()
        {
            // A container that holds no objects still counts as non-empty once an optimized OOBB
            // has been stored.
            if (!base.IsEmpty())
            {
                return false;
            }
            if (_oobb != null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Translate the container by factors given as parameter.
        /// </summary>
        /// <param name="x">Factor translation in x-direction</param>
        /// <param name="y">Factor translation in y-direction</param>
        /// <param name="z">Factor translation in z-direction</param>
        public void Translate(double x, double y, double z)
        {
            _translate.X = x;
            _translate.Y = y;
            _translate.Z = z;
        }

        /// <summary>
        /// Scale the container by factors given as parameter.
        /// </summary>
        /// <param name="x">Factor scaling in x-direction</param>
        /// <param name="y">Factor scaling in y-direction</param>
        /// <param name="z">Factor scaling in z-direction</param>
        public void Scale(double x, double y, double z)
        {
            _scale.X = x;
            _scale.Y = y;
            _scale.Z = z;
        }

        /// <summary>
        /// Updates bounding box and returns it.
        /// </summary>
		public BoundingBox UpdateBoundingBox()
        {
            if (_bb == null)
            {
                _bb = new BoundingBox();
            }
            else
            {
                _bb.Init();
            }

            foreach (var item in Containers)
            {
                Container cont = item as Container;
                if (cont != null)
                {
                    cont.UpdateBoundingBox();
                    _bb.Add(cont.BoundingBox);
                }
            }

            foreach (var item in Objects3D)
            {
                Object3D obj = item as Object3D;
                if (obj != null)
                {
                    obj.UpdateBoundingBox();
                    _bb.Add(obj.BoundingBox);
                }
            }

            return _bb;
        }

        /// <summary>
        /// Updates optimized oriented bounding box and returns it.
        /// </summary>
        /// <param name="prec">Precision level</param>
		public OOBB UpdateOptOBB(double prec)
        {
            if (!IsComposite)
            {
                return null;
            }
            if (_oobb == null)
            {
                _oobb = new OOBB();
            }
            // The result is copied into the stored instance, so references already handed out stay
            // valid.
            _oobb.CopyFrom(CalcOptOBB(prec));
            return (_oobb);
        }

        /// <summary>
        /// Calculate optimized oriented bounding box and returns it.
        /// </summary>
        /// <param name="prec">Precision level</param>
        public OBoundingBox CalcOptOBB(double prec)
        {
            // The octree tolerances always come from the base unit, not from this container's own
            // unit.
            EUnit un = CPI.Core.BaseUnit;
            Octree vertices = new Octree(Octree.DefaultEps(un), Octree.DefaultPrec(un));

            GetContainedVertices(ref vertices);

            return vertices.CalcOptOBB(prec);
        }

        /// <summary>
        /// Clear bounding boxes recursively.
        /// </summary>
        public void ClearBoundingBox()
        {
            foreach (var item in Containers)
            {
                Container cont = item as Container;
                // Subcontainers of another type, or whose box is already null, are skipped, and
                // their descendants are not visited.
                if (cont != null && cont.BoundingBox != null)
                {
                    cont.ClearBoundingBox();
                }
            }
            if (_bb != null)
            {
                _bb = null;
            }
        }

        /// <summary>
        /// Return parent container if parent is a composite object
        /// </summary>
        /// <returns></returns>
        public CPI.Container GetCompositeParent()
        {
            if (IsComposite)
            {
                Model.CPI.Container comPar = Parent as CPI.Container;
                while (comPar != null && comPar.IsComposite)
                {
                    comPar = comPar.Parent as CPI.Container;
                }
                if (comPar == null)
                {
                    return null;
                }
                else
                {
                    return comPar;
                }
            }
            return null;
        }

        /// <summary>
        /// Return parent object if this object or any parent is a composite object - else return null
        /// </summary>
        /// <returns></returns>
        public CPI.CpiObject GetCompositeObject(bool onlyComposite)
        {
            CPI.Container comPar = null;
            CPI.Container cont = Parent as CPI.Container;
            while (cont != null && cont.IsComposite)
            {
                comPar = cont;
                cont = cont.Parent as CPI.Container;
            }
            if (comPar == null && !onlyComposite)
            {
                return this;
            }
            else
            {
                return comPar;
            }
        }

        private void Init()
        {
            _translate = new Point(0d, 0d, 0d);
            _scale = new Point(1d, 1d, 1d);
        }

        /// <summary>
        /// Vertices of all nested 3D objects go into one shared octree; the ref argument is never
        /// reassigned.
        /// </summary>
        private void GetContainedVertices(ref Octree vertices)
        {
            foreach (var item in Containers)
            {
                Container cont = item as Container;
                if (cont != null)
                {
                    cont.GetContainedVertices(ref vertices);
                }
            }
            foreach (var item in Objects3D)
            {
                Object3D obj = item as Object3D;
                if (obj != null)
                {
                    foreach (Point p in obj.Vertices)
                    {
                        vertices.Insert(p);
                    }
                }
            }
        }

        /// <summary>
        /// Tests if the container or any of its subcontainers holds 3D objects with vertices.
        /// </summary>
        /// <returns>true if geometry is present; false otherwise.</returns>
        public bool HasGeometry()
        {
            foreach (var item in Containers)
            {
                Container cont = item as Container;
                if (cont != null)
                {
                    if (cont.HasGeometry())
                    {
                        return true;
                    }
                }
            }
            foreach (var item in Objects3D)
            {
                Object3D o = item as Object3D;
                if (o != null)
                {
                    if (o.VerticesCount > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
