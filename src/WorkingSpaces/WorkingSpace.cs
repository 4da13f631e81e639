using System;
using System.Collections.Generic;
using System.Linq;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.Model.Geometry3D;
using QuariNex.Components.Util;
using QuariNex.Components.Util.Geometry3D;
using QuariNex.Components.Util.VMP;
using Triangle = QuariNex.Components.Model.Geometry3D.Triangle;

namespace QuariNex.Components.Model.WorkingSpaces
{
    /// <summary>
    /// Represents a class for working spaces.
    /// If a working space is attached to a BOQItemPosition/BOQPosition/BOQType/BOQItemSubPosition/Structure
    /// the location and the extend of this working space will be updated according to the changes refereing
    /// to the attached object.
    /// <para>See also <see cref="IWorkingSpace"/> interface.</para>
    /// </summary>
    public class WorkingSpace :IWorkingSpace
    {
        /// <summary>
        /// Length to which each of the three box axes is rescaled at the end of
        /// UpdateWorkingSpaceObject, so the stored axes no longer carry the box extents.
        /// </summary>
        private static readonly double _axisLength = 1.0;

        private Object3D _wsObject;
        private CpiObject _wsParent;

        /// <summary>
        /// Constructs a new object of this class.
        /// </summary>
        public WorkingSpace()
        {
            // New working spaces default to BBox.
            Type = EWorkingSpaceType.BBox;
        }

        /// <summary>
        /// Gets or sets the working space object's ID.
        /// </summary>
        public string WorkingSpaceObjectID { get; set; }

        /// <summary>
        /// Gets or sets the working space object.
        /// </summary>
        public IObject3D WorkingSpaceObject
        {
            get { return _wsObject; }
            set
            {
                // Anything that is not an Object3D is stored as null, and the ID is cleared with
                // it, so ID and object stay in step.
                _wsObject = value as Object3D;
                if (_wsObject != null) WorkingSpaceObjectID = _wsObject.ID;
                else WorkingSpaceObjectID = null;
            }
        }

        /// <summary>
        /// Gets or sets the parent's ID
        /// </summary>
        public string ParentID { get; set; }

        /// <summary>
        /// Gets or sets the working space's type.
        /// </summary>
        /// <value>
        /// A working space can have two types of looks:
        /// <para>- type OutLine, shows the arround of the wi-object as a box</para>
        /// <para>- type BBox,the shape of the working space will be like the shape of its optBox</para>
        /// </value>
        public EWorkingSpaceType? Type { get; set; }

        /// <summary>
        /// Gets/sets the working space's parent object which can be a
        /// BOQItemPosition/BOQPosition/BOQType/BOQItemSubPosition/Structure.
        /// </summary>
        public ICpiObject Parent
        {
            get { return _wsParent; }
            set
            {
                // As with the working space object, a parent that is not a CpiObject is kept as
                // null and ParentID becomes null.
                _wsParent = value as CpiObject;
                if (_wsParent != null)
                {
                    ParentID = _wsParent.ID;
                }
                else ParentID = null;
            }
        }

        /// <summary>
        /// Gets/sets the working space's length on right side.
        /// </summary>
        public double Right { get; set; }

        /// <summary>
        /// Gets/sets the working space's length on left side.
        /// </summary>
        public double Left { get; set; }

        /// <summary>
        /// Gets/sets the working space's length on back side.
        /// </summary>
        public double Back { get; set; }

        /// <summary>
        /// Gets/sets the working space's length on front side.
        /// </summary>
        public double Front { get; set; }

        /// <summary>
        /// Gets/sets the working space's length on top side.
        /// </summary>
        public double Top { get; set; }

        /// <summary>
        /// Gets/sets the working space's length on bottom side.
        /// </summary>
        public double Bottom { get; set; }

        /// <summary>
        /// Gets/sets the working space's angle of rotation about the X-axis.
        /// </summary>
        public double RotationX { get; set; }

        /// <summary>
        /// Gets/sets the working space's angle of rotation about the Y-axis.
        /// </summary>
        public double RotationY { get; set; }

        /// <summary>
        /// Gets/sets the working space's angle of rotation about the Z-axis.
        /// </summary>
        public double RotationZ { get; set; }

        /// <summary>
        /// Checks if the working space fulfills all CPI requirements.
        /// </summary>
        public bool IsValid(ValidationContext context)
        {

            // Uses &= instead of returning early so every failing property gets reported to the
            // context, not only the first one.
            var valid = true;

            // Both IDs are required and limited to 128 characters.
            valid &= CpiValidator.ValidateProperty(this, "WorkingSpaceObjectID",
                WorkingSpaceObjectID, 128, false, context);

            valid &= CpiValidator.ValidateProperty(this, "ParentID",
                ParentID, 128, false, context);

            // Each rotation must lie in the range 0 to 360.
            valid &= CpiValidator.ValidateValueRange(
                this, () => RotationX, RotationX, 0, 360, context);


            valid &= CpiValidator.ValidateValueRange(
            this, () => RotationY, RotationY, 0, 360, context);


            valid &= CpiValidator.ValidateValueRange(
            this, () => RotationZ, RotationZ, 0, 360, context);


            return valid;
        }

        /// <summary>
        /// Creates a new object with copies of all the definitional data from the
        /// current working space.
        /// </summary>
        /// <returns>
        /// A copy of the current working space.
        /// </returns>
        public WorkingSpace CopyDefinition()
        {
            // Only the offsets, rotations and type are copied. Parent, IDs and the working space
            // object are left out.
            WorkingSpace definitionCopy = new WorkingSpace
            {
                Type = Type,
                Right = Right,
                Left = Left,
                Top = Top,
                Bottom = Bottom,
                Back = Back,
                Front = Front,
                RotationX = RotationX,
                RotationY = RotationY,
                RotationZ = RotationZ
            };

            return definitionCopy;
        }

        /// <summary>
        /// Initializes the cpi references, if there are any.
        /// </summary>
        /// <param name="cpiProject">
        /// The <see cref="Project"/> that owns the current material property set.
        /// </param>
        public void ResolveReferences(Project cpiProject)
        {
            ResolveReferences(cpiProject.CoreModelCpiObject);
        }

        /// <summary>
        /// Updates the definitional data in the current working space from the specified instance, 
        /// will be executed in one of the following cases:
        /// <para>- attach a new working space to parent objects and this parent objects change their shapes</para>
        /// <para>- changing the dimension properties of a working space</para>
        /// <para>Changed dimensions will be applied.</para>
        /// </summary>
        /// <param name="newDefinition">
        /// The working space whose data shall be copied.
        /// </param>
        /// <param name="ignoreUninitializedValues">
        /// A value indicating whether material property set properties with uninitialized (<see cref="double.NaN"/>)
        /// values shall be copied as well, or if their values shall stay unchanged.
        /// </param>
        public void UpdateDefinition(WorkingSpace newDefinition, bool ignoreUninitializedValues)
        {
            // With ignoreUninitializedValues set, NaN in newDefinition means "leave as is". For
            // example, Right = NaN with Left = 2 changes only Left.
            if (!ignoreUninitializedValues || !double.IsNaN(newDefinition.Right))
            {
                Right = newDefinition.Right;
            }

            if (!ignoreUninitializedValues || !double.IsNaN(newDefinition.Left))
            {
                Left = newDefinition.Left;
            }

            if (!ignoreUninitializedValues || !double.IsNaN(newDefinition.Top))
            {
                Top = newDefinition.Top;
            }

            if (!ignoreUninitializedValues || !double.IsNaN(newDefinition.Bottom))
            {
                Bottom = newDefinition.Bottom;
            }

            if (!ignoreUninitializedValues || !double.IsNaN(newDefinition.Back))
            {
                Back = newDefinition.Back;
            }

            if (!ignoreUninitializedValues || !double.IsNaN(newDefinition.Front))
            {
                Front = newDefinition.Front;
            }

            if (!ignoreUninitializedValues || !double.IsNaN(newDefinition.RotationX))
            {
                RotationX = newDefinition.RotationX;
            }

            if (!ignoreUninitializedValues || !double.IsNaN(newDefinition.RotationY))
            {
                RotationY = newDefinition.RotationY;
            }

            if (!ignoreUninitializedValues || !double.IsNaN(newDefinition.RotationZ))
            {
                RotationZ = newDefinition.RotationZ;
            }

            // For Type, a null value plays the role that NaN plays for the doubles.
            if (!ignoreUninitializedValues || newDefinition.Type.HasValue)
            {
                Type = newDefinition.Type;
            }

            // The geometry is rebuilt on every update, even if no value changed.
            UpdateWorkingSpaceObject();
        }

        /// <summary>
        /// Updates the definitional data of the working space object to build the 
        /// displayed (raw) geometry.
        /// </summary>
        public void UpdateWorkingSpaceObject()
        {
            // With no parent there is no shape to build from, so the working space object stays
            // unchanged.
            if (_wsParent == null)
            {
                return;
            }

            OBoundingBox optOBB = null;
            // get OOBB of parent object
            Object3D obj3D = _wsParent as Object3D;
            if (obj3D == null)
            {
                // composite geometry?
                Geometry3D.Container container = _wsParent as Geometry3D.Container;
                // Only Object3D parents and composite containers carry geometry; any other parent
                // leaves the working space as it is.
                if (container == null || !container.IsComposite)
                {
                    return;
                }

                if (container.OptOBB == null)
                {
                    // Composite containers use a fixed stop criterion of 0.0001, while Object3D
                    // parents use OOBBCalculator.OptOBBStopCriterion.
                    container.UpdateOptOBB(0.0001);
                }

                // we should always have an OOBB, since this method is only
                // called when the geometry is not empty
                OOBB oobb = container.OptOBB as OOBB;
                optOBB = oobb.GetAsOBB();
            }
            else
            {
                if (obj3D.OptOBB == null)
                {
                    obj3D.UpdateOptOBB(OOBBCalculator.OptOBBStopCriterion);
                }

                // we should always have an OOBB, since this method is only
                // called when the geometry is not empty
                OOBB oobb = obj3D.OptOBB as OOBB;
                optOBB = oobb.GetAsOBB();
            }

            if (optOBB == null)
            {
                // empty geometry
                return;
            }

            // The parent's box (a composite's is built from its parts' vertices, so it is in their
            // unit) is taken into the working space object's unit, in which the margins are given.
            EUnit parentUnit = obj3D != null ? obj3D.Unit : ((Geometry3D.Container)_wsParent).GetChildren(typeof(Object3D)).Cast<Object3D>().First(o => o.VerticesCount > 0).Unit;
            double scale = Util.Unit.Scale(parentUnit) / Util.Unit.Scale(_wsObject.Unit);
            optOBB.OriginAsVector.CopyFrom(optOBB.OriginAsVector * scale);
            for (int i = 0; i < 3; i++)
            {
                optOBB.Axis(i).CopyFrom(optOBB.Axis(i) * scale);
            }

            // The center is taken before the box is aligned and enlarged, so the rotation below
            // pivots about the parent's own center.
            var center = optOBB.Center;

            // align the optOBB to the global coordinate system
            optOBB.AlignToGlobalAxes();
            // increase the dimensions of the optOBB according to the user inputs
            optOBB.IncreaseAsym(Right, Left, Back, Front, Top, Bottom);

            // rotate the oriented bounding box to the given angle relative to X axis
            optOBB.OriginAsVector.MoveBy(-center.X, -center.Y, -center.Z);
            optOBB.RotateX(RotationX);
            optOBB.RotateY(RotationY);
            optOBB.RotateZ(RotationZ);
            optOBB.OriginAsVector.MoveBy(center.X, center.Y, center.Z);

            // place an object in 3D space due to the type
            if (Type == EWorkingSpaceType.BBox || obj3D == null)
            {
                // for type BBox, and for a composite, which has no mesh of its own, the object will
                // be created due to the shape of optOBB
                CreateObjectFromOptOBB(optOBB);
            }
            else
            {
                // for type OutLine properties will be copied
                CreateObjectFromOutline(obj3D, optOBB, center);
            }

            // The center is read again after the enlarging and rotation, so the stored box is
            // centred on the working space, not on the parent.
            center = optOBB.Center;
            optOBB.SetOrigin(center.X, center.Y, center.Z);

            // set too long axes to min. length for highlighting
            for (int i = 0; i < 3; i++)
            {
                // Each axis keeps only its direction, at length _axisLength, so the OOBB attached
                // to the working space object serves as an orientation marker.
                optOBB.Axis(i).CopyFrom(optOBB.Axis(i).Normalize() * _axisLength);
            }

            // A separate OOBB copy is stored, so later changes to optOBB do not reach _wsObject.
            OOBB cpy = new OOBB();
            cpy.CopyFrom(optOBB);
            _wsObject.OptOBB = cpy;
        }

        /// <summary>
        /// Creates the object of working space by using the optOBB of parent as the base geometry
        /// </summary>
        /// <param name="optOBB">
        /// The optOBB of the parent object.
        /// </param>
        private void CreateObjectFromOptOBB(OBoundingBox optOBB)
        {
            // The old geometry is removed first; if the box does not give 8 corners, the working
            // space object is left empty.
            _wsObject.ClearGeometry();
            Vertex[] vertices = new Vertex[8];
            Point[] points = optOBB.PointsAsArray();

            if (points.Count() != 8)
            {
                return;
            }

            int i = 0;
            // one of the basic feautures of an OBB instance is that first coordinate ever has max, the second has min and so on
            // origin is always at points[0]
            foreach (Point point in points)
            {
                vertices[i] = new Vertex(point.X, point.Y, point.Z);
                i++;
            }

            // Six faces of two triangles each make up the box. The vertex order of each triangle
            // follows the corner order of PointsAsArray, so changing that order flips or scrambles
            // faces.
            Face face = new Face(EFaceShape.Triangles);
            face.Add(new Triangle(vertices[0], vertices[3], vertices[2]));
            face.Add(new Triangle(vertices[0], vertices[2], vertices[1]));
            _wsObject.Add(face);

            face = new Face(EFaceShape.Triangles);
            face.Add(new Triangle(vertices[4], vertices[5], vertices[6]));
            face.Add(new Triangle(vertices[4], vertices[6], vertices[7]));
            _wsObject.Add(face);

            face = new Face(EFaceShape.Triangles);
            face.Add(new Triangle(vertices[0], vertices[1], vertices[5]));
            face.Add(new Triangle(vertices[0], vertices[5], vertices[4]));
            _wsObject.Add(face);

            face = new Face(EFaceShape.Triangles);
            face.Add(new Triangle(vertices[2], vertices[3], vertices[7]));
            face.Add(new Triangle(vertices[2], vertices[7], vertices[6]));
            _wsObject.Add(face);

            face = new Face(EFaceShape.Triangles);
            face.Add(new Triangle(vertices[0], vertices[4], vertices[7]));
            face.Add(new Triangle(vertices[0], vertices[7], vertices[3]));
            _wsObject.Add(face);

            face = new Face(EFaceShape.Triangles);
            face.Add(new Triangle(vertices[1], vertices[2], vertices[6]));
            face.Add(new Triangle(vertices[1], vertices[6], vertices[5]));
            _wsObject.Add(face);

        }

        /// <summary>
        /// Creates the object of working space by using the outline of parent as the base geometry
        /// </summary>
        /// <param name="obj3D">
        /// The parent object.
        /// </param>
        /// <param name="obb">
        /// The optOBB of the parent object.
        /// </param>
        /// <param name="objCenter">
        /// The center of the optOBB.
        /// </param>
        private void CreateObjectFromOutline(Object3D obj3D, OBoundingBox obb, Point objCenter)
        {
            // The parent's own mesh is copied, taken into the working space object's unit, and then
            // every vertex is pushed outward along the box axes.
            _wsObject.CopyGeometryFrom(obj3D);
            double scale = Util.Unit.Scale(obj3D.Unit) / Util.Unit.Scale(_wsObject.Unit);

            Vector3 a = new Vector3(obb.Axis(0));
            a.Normalize();

            Vector3 b = new Vector3(obb.Axis(1));
            b.Normalize();

            Vector3 c = new Vector3(obb.Axis(2));
            c.Normalize();

            // Each vertex is rotated about the parent center in X, Y, Z order, the same order used
            // for the bounding box.
            Vector3 center = objCenter.ToVector3();

            foreach (Point point in _wsObject.Vertices)
            {
                Vector3 pointCoord = point.ToVector3() * scale;
                pointCoord.MoveBy(-center.X, -center.Y, -center.Z);
                pointCoord.RotateX(RotationX);
                pointCoord.RotateY(RotationY);
                pointCoord.RotateZ(RotationZ);
                pointCoord.MoveBy(center.X, center.Y, center.Z);

                // The direction from the center to the vertex decides, for each axis, which way
                // the vertex is pushed.
                Vector3 tempForDeterminingNewCoord = pointCoord - center;
                tempForDeterminingNewCoord.Normalize();

                double cosinus =
                    tempForDeterminingNewCoord.DotProduct(a);

                double newCoordinateXAxis = 0.0;

                // Only Right, Back and Top are used here, as a symmetric offset; Left, Front and
                // Bottom have no effect on OutLine shapes. A cosine within Eps.CosAngle of zero
                // gives no offset on that axis.
                if (cosinus > Eps.CosAngle)
                {
                    newCoordinateXAxis = Right;
                }
                else if (cosinus < -Eps.CosAngle)
                {
                    newCoordinateXAxis = -Right;
                }

                cosinus = tempForDeterminingNewCoord.DotProduct(b);

                double newCoordinateYAxis = 0.0;

                if (cosinus > Eps.CosAngle)
                {
                    newCoordinateYAxis = Back;
                }
                else if (cosinus < -Eps.CosAngle)
                {
                    newCoordinateYAxis = -Back;
                }

                cosinus = tempForDeterminingNewCoord.DotProduct(c);

                double newCoordinateZAxis = 0.0;

                if (cosinus > Eps.CosAngle)
                {
                    newCoordinateZAxis = Top;
                }
                else if (cosinus < -Eps.CosAngle)
                {
                    newCoordinateZAxis = -Top;
                }

                pointCoord.MoveBy(a.Multiply_(newCoordinateXAxis));
                pointCoord.MoveBy(b.Multiply_(newCoordinateYAxis));
                pointCoord.MoveBy(c.Multiply_(newCoordinateZAxis));

                point.X = pointCoord.X;
                point.Y = pointCoord.Y;
                point.Z = pointCoord.Z;

            }

            // Vertex coordinates were written in place, so derived vertex data has to be refreshed
            // afterwards.
            _wsObject.UpdateVertices();
        }

        /// <summary>
        /// Resolves the references.
        /// </summary>
        /// <param name="dict">
        /// The dict.
        /// </param>
        public void ResolveReferences(IDictionary<string, CpiObject> dict)
        {
            // Both references are cleared first, so an ID that cannot be resolved leaves null
            // instead of a stale object.
            _wsObject = null;

            CpiObject value;
            // An ID that resolves to something other than an Object3D also leaves the working
            // space object null.
            if(dict.TryGetValue(WorkingSpaceObjectID, out value))
            {
                Object3D geom = value as Object3D;
                if(geom != null)
                {
                    _wsObject = geom;
                }
            }

            _wsParent = null;

            if (dict.TryGetValue(ParentID, out value))
            {
                _wsParent = value;
            }
        }
    }
}
