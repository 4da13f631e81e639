/*
 * Holds an oriented bounding box as an origin and three axis vectors, and converts to and from
 * OBoundingBox. Copying from an OBoundingBox writes into the existing vectors. Copying from
 * another OOBB replaces them with new ones. GetAsOBB builds a fresh OBoundingBox each time.
 */
using QuariNex.Components.CPI;
using QuariNex.Components.Util.Geometry3D;
using QuariNex.Components.Util.VMP;

namespace QuariNex.Components.Model.Geometry3D
{
	public class OOBB : IOOBB
	{
		/// <summary>
		/// The getters hand out these same objects, so values written by UpdateValues show through
		/// references obtained earlier.
		/// </summary>
		private IVertex _origin = new Vertex(0, 0, 0);
		private IVector3D _axis1 = new Vertex(0, 0, 0);
		private IVector3D _axis2 = new Vertex(0, 0, 0);
		private IVector3D _axis3 = new Vertex(0, 0, 0);

		public OOBB(IInitializer initializer) : this()
		{
		}

		public OOBB()
		{
		}

		public Point OriginAsPoint
		{
			get { return new Point() { X = Origin.X, Y = Origin.Y, Z = Origin.Z }; }
		}

		public IVertex Origin
		{
			get { return _origin; }
		}

		public IVector3D Axis1
		{
			get { return _axis1; }
		}

		public IVector3D Axis2
		{
			get { return _axis2; }
		}

		public IVector3D Axis3
		{
			get { return _axis3; }
		}

		public void CopyFrom(OBoundingBox obb)
		{
			UpdateValues(obb);
		}

		public void CopyFrom(OOBB obb)
		{
			// Fresh Vertex objects keep the two boxes from sharing vectors; references taken
			// earlier from this box's getters keep their old values.
			this._axis1 = new Vertex(obb._axis1.X, obb._axis1.Y, obb._axis1.Z);
			this._axis2 = new Vertex(obb._axis2.X, obb._axis2.Y, obb._axis2.Z);
			this._axis3 = new Vertex(obb._axis3.X, obb._axis3.Y, obb._axis3.Z);
			this._origin = new Vertex(obb._origin.X, obb._origin.Y, obb._origin.Z);
		}

		public OBoundingBox GetAsOBB()
		{
			OBoundingBox obb = new OBoundingBox();
			obb.SetOrigin(_origin.X, _origin.Y, _origin.Z);
			// Indices 0 to 2 cover the X, Y and Z components of each axis.
			for (int i = 0; i <= 2; i++)
			{
				obb.Axis(0)[i] = this._axis1[i];
				obb.Axis(1)[i] = this._axis2[i];
				obb.Axis(2)[i] = this._axis3[i];
			}
			return obb;
		}

		private void UpdateValues(OBoundingBox obb)
		{
			this._origin.X = obb.OriginAsVector.X;
			this._origin.Y = obb.OriginAsVector.Y;
			this._origin.Z = obb.OriginAsVector.Z;

			// copy directional axis values
			this._axis1.X = obb.Axis(0).X;
			this._axis1.Y = obb.Axis(0).Y;
			this._axis1.Z = obb.Axis(0).Z;
			this._axis2.X = obb.Axis(1).X;
			this._axis2.Y = obb.Axis(1).Y;
			this._axis2.Z = obb.Axis(1).Z;
			this._axis3.X = obb.Axis(2).X;
			this._axis3.Y = obb.Axis(2).Y;
			this._axis3.Z = obb.Axis(2).Z;
		}
	}
}
