using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Localization.Properties;

namespace QuariNex.Components.Model.CPI
{
    /// <summary>
    /// Handles property checking for CPI elements.
    /// </summary>
    public class CpiValidator
    {
        /// <summary>
        /// Error type / Error Message.
        /// </summary>
        private static Dictionary<ErrorType, string> _dicErrorInfo;

        /// <summary>
        /// Initializes static members of the <see cref="CpiValidator"/> class.
        /// </summary>
        static CpiValidator()
        {
            // The dictionary is created and filled once, and later serves as the shared lock
            // object for every validation call. Messages come from the localized resources in
            // effect when the type initializer runs.
            lock (_dicErrorInfo = new Dictionary<ErrorType, string>())
            {
                _dicErrorInfo.Add(ErrorType.ErrNameTooLong, Resources.Components_TXT_PropertyTooLong);
                _dicErrorInfo.Add(ErrorType.ErrNameNull, Resources.Components_TXT_PropertyNotNull);
                _dicErrorInfo.Add(ErrorType.ErrOutOfRange, Resources.Components_TXT_OutOfRange);
            }
        }

        /// <summary>
        /// Validates a string property of a CPI element (i.e. string length) - Generic Method
        /// </summary>
        /// <param name="validatedObject">The object where the property is validated</param>
        /// <param name="propName">The name of the property within the object</param>
        /// <param name="propValue">The property value</param>
        /// <param name="maxLength">Max length allowed</param>
        /// <param name="optional">Is this property optional in this class or not?</param>
        /// <param name="context">Validation context</param>
        /// <returns>Check validity</returns>
        public static bool ValidateProperty(object validatedObject, string propName, string propValue, int maxLength,
            bool optional, ValidationContext context)
        {
            // Every validation method locks the same dictionary, so validations on different
            // threads run one at a time.
            lock (_dicErrorInfo)
            {
                bool isValid = true;

                // A required value must be non-empty and at most maxLength characters. An optional
                // value may be null or empty, but if present it is held to the same limit.
                if (!optional)
                {
                    //Must have a value
                    if (string.IsNullOrEmpty(propValue))
                    {
                        // Logging is optional: without a provider the failure is still reported
                        // through the return value.
                        if (context.LoggingProvider != null)
                        {
                            context.LoggingProvider.Write(validatedObject, propName, propValue, _dicErrorInfo[ErrorType.ErrNameNull]);
                        }

                        isValid = false;
                    }
                    else if (propValue.Length > maxLength)
                    {
                        if (context.LoggingProvider != null)
                        {
                            // The too-long message is formatted with maxLength, so the resource
                            // text is expected to hold one placeholder.
                            context.LoggingProvider.Write(validatedObject, propName, propValue,
                                context.LoggingProvider.Format(_dicErrorInfo[ErrorType.ErrNameTooLong], maxLength));
                        }

                        isValid = false;
                    }
                }
                else if (!string.IsNullOrEmpty(propValue) && propValue.Length > maxLength)
                {
                    if (context.LoggingProvider != null)
                    {
                        context.LoggingProvider.Write(validatedObject, propName, propValue,
                            context.LoggingProvider.Format(_dicErrorInfo[ErrorType.ErrNameTooLong], maxLength));
                    }

                    isValid = false;
                }

                return isValid;
            }
        }

        /// <summary>
        /// Validates a property of a CPI element (null) - Generic Method
        /// </summary>
        /// <param name="validatedObject">The object where the property is validated</param>
        /// <param name="propName">The name of the property within the object</param>
        /// <param name="propValue">The property value</param>
        /// <param name="optional">Is this property optional in this class or not?</param>
        /// <param name="context">Validation context</param>
        /// <returns>Check validity</returns>
        public static bool ValidateProperty(object validatedObject, string propName, object propValue, bool optional,
            ValidationContext context)
        {
            lock (_dicErrorInfo)
            {
                bool isValid = true;

                if (!optional)
                {
                    //Must have a value
                    if (propValue == null || (propValue as string == string.Empty))
                    {
                        isValid = false;

                        if (context.LoggingProvider != null)
                        {
                            context.LoggingProvider.Write(validatedObject, propName, propValue, _dicErrorInfo[ErrorType.ErrNameNull]);
                        }
                    }
                }
                return isValid;
            }
        }

        /// <summary>
        /// Validates a double property of a CPI element (i.e. value is between minValue & maxValue) - Generic Method
        /// </summary>
        /// <param name="validatedObject">The object where the property is validated</param>
        /// <param name="propExpr">The expression that identifies the property within the object</param>
        /// <param name="propValue">The property value</param>
        /// <param name="minValue">The minimum value allowed</param>
        /// <param name="maxValue">The bigger value allowed</param>
        /// <param name="context">Validation context</param>
        /// <returns>Check validity</returns>
        public static bool ValidateValueRange(object validatedObject, Expression<Func<Object>> propExpr,
            double propValue, double minValue, double maxValue, ValidationContext context)
        {
            lock (_dicErrorInfo)
            {
                bool isValid = true;
                string propName = "";

                // Tolerances are asymmetric: values up to 1e-5 below the minimum or 1e-6 above the
                // maximum are accepted. For example, with min 0 a value of -0.000005 passes.
                if (propValue - minValue < -1e-5 || propValue - maxValue > 1e-6)
                {
                    // The property name is taken only from an expression of the form () =>
                    // (object)x.Prop, where boxing wraps the member access in a Convert node. Any
                    // other form leaves the name empty in the log.
                    if ((propExpr.Body is UnaryExpression) && ((propExpr.Body as UnaryExpression).Operand is MemberExpression))
                    {
                        propName = (((propExpr.Body as UnaryExpression).Operand) as MemberExpression).Member.Name;
                    }

                    isValid = false;
                    if (context.LoggingProvider != null)
                    {
                        context.LoggingProvider.Write(validatedObject, propName, propValue,
                            context.LoggingProvider.Format(_dicErrorInfo[ErrorType.ErrOutOfRange], minValue, maxValue));
                    }
                }

                return isValid;
            }
        }

        /// <summary>
        /// Validates an int property of a CPI element (i.e. value is between minValue & maxValue) - Generic Method
        /// </summary>
        /// <param name="validatedObject">The object where the property is validated</param>
        /// <param name="propExpr">The expression that identifies the property within the object</param>
        /// <param name="propValue">The property value</param>
        /// <param name="minValue">The minimum value allowed</param>
        /// <param name="maxValue">The bigger value allowed</param>
        /// <param name="context">Validation context</param>
        /// <returns>Check validity</returns>
        public static bool ValidateValueRange(object validatedObject, Expression<Func<Object>> propExpr,
            Int32 propValue, Int32 minValue, Int32 maxValue, ValidationContext context)
        {
            lock (_dicErrorInfo)
            {
                bool isValid = true;
                string propName = "";

                // The comparison is done by subtraction, so extreme Int32 values can overflow and
                // wrap. The bounds are inclusive.
                if (propValue - minValue < 0 || propValue - maxValue > 0)
                {
                    if ((propExpr.Body is UnaryExpression) && ((propExpr.Body as UnaryExpression).Operand is MemberExpression))
                    {
                        propName = (((propExpr.Body as UnaryExpression).Operand) as MemberExpression).Member.Name;
                    }

                    isValid = false;

                    if (context.LoggingProvider != null)
                    {
                        context.LoggingProvider.Write(validatedObject, propName, propValue,
                            context.LoggingProvider.Format(_dicErrorInfo[ErrorType.ErrOutOfRange], minValue, maxValue));
                    }
                }
                return isValid;
            }
        }
    }
}
