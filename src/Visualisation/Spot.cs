/*
 * Holds a position, a direction and a cutoff. Pos and Dir accept any IVector3D but store it
 * through an as Vertex cast, so a vector of another type is stored as null. IsValid checks Dir and
 * Pos only, not Cutoff.
 */
using System;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.Model.Geometry3D;

namespace QuariNex.Components.Model.Visualisation
{
	public class Spot : QuariNex.Components.CPI.ISpot
	{
		public Spot()
		{
		}


		public Spot(Vertex pos, Vertex dir, Double cutoff)
		{
			_pos = pos;
			_dir = dir;
			_cutoff = cutoff;
		}

		private Vertex _pos;
		public IVector3D Pos
		{
			get	{ return _pos; }
			set { _pos = value as Vertex; }
		}

		private Vertex _dir;
		public IVector3D Dir
		{
			get	{ return _dir; }
			set { _dir = value as Vertex; }
		}

		private Double _cutoff;
		public double Cutoff
		{
			get { return _cutoff; }
			set { _cutoff = value; }
		}

		public bool IsValid(ValidationContext context)
		{
			bool bIsValid = true;
			
			// This assignment overwrites the initial true, so the result depends only on the Dir
			// and Pos checks.
			bIsValid = CpiValidator.ValidateProperty(this, "Dir", this.Dir, false, context);
			bIsValid &= CpiValidator.ValidateProperty(this, "Pos", this.Pos, false, context);

			return bIsValid;
		}
	}
}
