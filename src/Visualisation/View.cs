#region Imports
using System.Collections.Generic;
using System.Linq.Expressions;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Localization;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.Util;
#endregion

namespace QuariNex.Components.Model.Visualisation
{
	/// <summary>
	/// a model-side representation of a 3D scene.
	/// </summary>
	public class View : CpiObject, IView
	{
		public View()
		{
		}

		/// <param name="id">the Id of this View - Max. length 100; Must be <b>Unique</b> in a view section</param>
		/// <param name="name">the display name of this view - Max. length 100</param>
		/// <param name="current">indicates whether this is the current view - a wayto store the last active (current) view</param>
		/// <param name="thumbnail">a path to the file or url of a thumbnail image of this view to be displayed in the viewsection</param>
		public View(string id, string name, bool current, string thumbnail) : base(id, name)
		{
			this._current = current;
			this._thumbnail = thumbnail;
		}

		/// <param name="id">the Id of this View - Max. length 100; Must be <b>Unique</b> in a view section</param>
		/// <param name="name">the display name of this view - Max. length 100</param>
		public View(string id, string name) : base(id, name)
		{
		}


		/// <param name="initializer">CpiInitializer: use Visual.Util.Database.CpiHelperFacade to construct the appropriate CpiInitializer</param>
		public View(IInitializer initializer) : this(initializer.Id, initializer.Name)
		{
		}


		public bool Current
		{
			get { return _current; }
			set { _current = value; }
		}

		public string Thumbnail
		{
			get { return _thumbnail; }
			set { _thumbnail = value; }
		}

		public ICamera Camera
		{
			get { return _camera; }
			set { _camera = value; }
		}

		public IEnumerable<ILight> Lights
		{
			get { return _lights; }
		}

		public void AddLight(ILight light)
		{
			_lights.Add(light);
		}

		public void RemoveLight(ILight light)
		{
			_lights.Remove(light);
		}

		public IEnumerable<IClpPlane> Planes
		{
			get { return _planes; }
		}

		public void AddPlane(IClpPlane plane)
		{
			_planes.Add(plane);
		}

		public void RemovePlane(IClpPlane plane)
		{
			_planes.Remove(plane);
		}

		public IColor BgColor
		{
			get { return _color; }
			set { _color = value; }
		}

		public override bool IsValid(ValidationContext context)
		{
			var result = base.IsValid(context);


			// Children are checked only when the context allows walking the hierarchy; otherwise
			// only the view's own id and name are checked.
			if (context.CanCheckHierachy)
			{
				// Both lists are created at construction and never replaced, so these null checks
				// always pass.
				if (Planes != null)
				{
					foreach (var clpPlane in this.Planes)
					{
						result &= clpPlane.IsValid(context);
					}
				}

				if (Lights != null)
				{
					foreach (var light in this.Lights)
					{
						result &= light.IsValid(context);
					}
				}

				if (this.Camera != null)
				{
					result &= this.Camera.IsValid(context);
				}
			}

			return result;
		}

		private ICamera _camera;
		private bool _current;
		private IColor _color;

		private List<ILight> _lights = new List<ILight>();
		private List<IClpPlane> _planes = new List<IClpPlane>();
		private string _thumbnail;
	}
}
