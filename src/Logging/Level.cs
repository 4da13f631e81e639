using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Model.CPI;

namespace QuariNex.Components.Model.Logging
{
    /// <summary>
    /// Represents a class for logging levels.
    /// </summary>
    public class Level : CpiObject, ILevel
    {
        /// <summary>
        /// Constructs a new object of this class with a given initializer.
        /// </summary>
        /// <param name="initializer">
        /// The initializer.
        /// </param>
        public Level(IInitializer initializer)
            : base(initializer.Id, initializer.Name)
        {
        }

        /// <summary>
        /// Constructs a new object of this class with a given id and name.
        /// </summary>
        /// <param name="id">
        /// The ID.
        /// </param>
        /// <param name="name">
        /// The logging level's name.
        /// </param>
        public Level(string id, string name)
            : base(id, name)
        {
        }

        /// <summary>
        /// Checks if the object fulfills all CPI requirements.
        /// </summary>
        public override bool IsValid(ValidationContext context)
        {
            // Level adds no rules of its own; validity is exactly that of CpiObject.
            return base.IsValid(context);
        }
    }
}
