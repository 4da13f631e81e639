#region Using directives

using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.Model.Geometry3D;

#endregion

namespace QuariNex.Components.Model.Visualisation
{
	/// <summary>
	/// Класс, реализующий интерфейс <see cref="IPositional" />, и устанавливающий способ задания
	/// расположения объекта в 3-х мерном пространстве
	/// </summary>
	public class Positional : IPositional
	{
		#region Fields

		/// <summary>
		/// Поле хранения объекта, задающего координаты объекта в 3-х мерном пространстве
		/// </summary>
		private Vertex _pos;

		#endregion

		#region Constructor & Destructor

		/// <summary>
		/// Конструктор <see cref="Positional" />
		/// </summary>
		public Positional()
		{
			_pos = new Vertex();
		}

		/// <summary>
		/// Конструктор <see cref="Positional" />
		/// </summary>
		public Positional(Vertex pos)
		{
			_pos = pos;
		}

		#endregion

		#region IPositional

		/// <summary>
		/// Проверка свойств объекта на корректное задание значений
		/// </summary>
		/// <param name="context">Контекст вызова проверки</param>
		/// <returns>Флаг успешного прохождения валидации справочных значений</returns>
		public bool IsValid(ValidationContext context)
		{
			bool validationRes = true;

			// The initial true is overwritten here, so the result depends only on the Pos check;
			// false is passed as the fourth argument for this property.
			validationRes = CpiValidator.ValidateProperty(this, "Pos", Pos, false, context);

			return validationRes;
		}

		/// <summary>
		/// Координаты объекта в 3-х мерном пространстве
		/// </summary>
		public IVector3D Pos
		{
			get { return _pos; }
			// The setter copies into the existing vertex instead of replacing it, so any code
			// holding the reference returned by the getter sees the new coordinates; the vertex
			// passed to the second constructor is shared with its caller in the same way.
			set { _pos.CopyFrom(value); }
		}

		#endregion IPositional
	}
}
