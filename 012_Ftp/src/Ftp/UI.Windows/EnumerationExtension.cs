/*
 * Supplies a XAML markup extension that turns an enumeration type into a sorted array of value and
 * description pairs. The constructor checks the type through the EnumType setter, which accepts a
 * nullable enum by checking its underlying type but stores the type as given. ProvideValue lists
 * the underlying enum's values and wraps each one through CreateMember, which asks GetDescription
 * for its text. The result is then sorted with EnumerationComparer. Only the proxy type and SSL
 * mode enumerations get specific descriptions; any other value gets the same fallback string as an
 * unmatched member.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows.Markup;

namespace JalvaDor.Ftp.UI.Windows
{
    /// <summary>
    ///   Enumeration extension for XAML.
    /// </summary>
    public partial class EnumerationExtension : MarkupExtension
    {
        #region Fields

        /// <summary>
        ///   Type of the enumeration that we want to extend.
        /// </summary>
        private Type enumType;

        #region Nested types

        /// <summary>
        /// Represents enumeration member.
        /// </summary>
        public class EnumerationMember
        {
            /// <summary>
            ///   Gets or sets the description of the enum.
            /// </summary>
            public string Description { get; set; }


            /// <summary>
            ///   Gets or sets the value of the enumeration member.
            /// </summary>
            public object Value { get; set; }
        }

        /// <summary>
        /// Compares enumeration values.
        /// </summary>
        private sealed partial class EnumerationComparer : System.Collections.Generic.IComparer<object>
        {
            /// <summary>
            /// Orders two member values. Whenever jt returns a number, that number decides. Only a
            /// null from it defers to the default object comparer, which for two boxed values of
            /// the same enum compares their underlying numbers.
            /// </summary>
            public int Compare(object x, object y)
            {
                int? result = jt(x, y);
                if (result.HasValue)
                {
                    return result.Value;
                }

                return System.Collections.Generic.Comparer<object>.Default.Compare(x, y);
            }
        }

        #endregion

        #endregion


        /// <summary>
        ///   Initializes a new instance of the <see cref="EnumerationExtension"/> class.
        /// </summary>
        /// <param name="enumType"> Type of the enumeration. </param>
        public EnumerationExtension(Type enumType)
        {
            // Without this check a null would be accepted silently, because the setter returns
            // early when the value equals the field, which is still null here.
            if (enumType == null)
            {
                throw new ArgumentNullException(k.da(-2067163351));
            }

            EnumType = enumType;
        }


        #region EnumType


        /// <summary>
        ///   Gets or sets the enum type.
        /// </summary>
        public Type EnumType
        {
            get { return enumType; }
            private set
            {
                // Assigning the type that is already stored does nothing and skips validation.
                if (this.enumType == value)
                {
                    return;
                }


                // For a nullable enum such as SslMode?, the check runs on SslMode, so both forms
                // pass, while a non-enum type such as int throws.
                var enumType = Nullable.GetUnderlyingType(value) ?? value;
                if (!enumType.IsEnum)
                {
                    throw new ArgumentException(k.da(-2067163358));
                }


                // store the new value
                this.enumType = value;
            }
        }


        #endregion


        /// <inheritdoc/>
        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            // Enum.GetValues needs the plain enum type, so a stored nullable type is unwrapped
            // again here. The list holds only the defined values, so a nullable type yields the
            // same members as its underlying enum.
            var query = from object enumValue in Enum.GetValues(Nullable.GetUnderlyingType(enumType) ?? enumType)
                select CreateMember(enumValue);
            // ToArray runs the deferred query once and hands the sorted members back as the
            // extension's value.
            return query.OrderBy(member => member.Value, new EnumerationComparer()).ToArray();
        }

        /// <summary>
        /// Chooses display text from the runtime type of the boxed value. The same fallback number
        /// covers a value missing from the switches and a value of any other type.
        /// </summary>
        private string GetDescription(object e)
        {
            // The test matches a boxed FtpProxyType, because a boxed nullable is stored as its
            // underlying value.
            if (e is Rebex.Net.FtpProxyType?)
            {
                Rebex.Net.FtpProxyType? ft = (Rebex.Net.FtpProxyType?) e;
                if (!ft.HasValue)
                {
                    return k.da(-2067163386);
                }
                

                // Each listed proxy type has its own string number. A member not listed falls
                // through to the fallback after the switch.
                switch (ft.Value)
                {
                    case Rebex.Net.FtpProxyType.HttpConnect:
                        return k.da(-2067163365);

                    case Rebex.Net.FtpProxyType.FtpOpen:
                        return k.da(-2067163284);
                        
                    case Rebex.Net.FtpProxyType.FtpSite:
                        return k.da(-2067163295);

                    case Rebex.Net.FtpProxyType.Socks4:
                        return k.da(-2067163270);
                    
                    case Rebex.Net.FtpProxyType.Socks4a:
                        return k.da(-2067163319);
                    
                    case Rebex.Net.FtpProxyType.Socks5:
                        return k.da(-2067163297);
                    
                    case Rebex.Net.FtpProxyType.FtpUser:
                        return k.da(-2067163310);
                    
                    case Rebex.Net.FtpProxyType.FtpDoubleLogin:
                        return k.da(-2067163225);                        
                    
                }
                return k.da(-2067163386);
            }
            if (e is Rebex.Net.SslMode?)
            {
                Rebex.Net.SslMode? ssl = (Rebex.Net.SslMode?) e;
                if (!ssl.HasValue)
                {
                    return k.da(-2067163386);
                }


                // Only Implicit and Explicit have entries. Any other SslMode value leaves the
                // switch and reaches the final fallback return.
                if (ssl.HasValue)
                    switch (ssl.Value)
                    {
                        case Rebex.Net.SslMode.Implicit:
                            return k.da(-2067163263);

                        case Rebex.Net.SslMode.Explicit:
                            return k.da(-2067163216);
                    }
            }
            return k.da(-2067163386);
        }

        /// <summary>
        /// Keeps the raw boxed value next to its text, so a selection can be read back as the enum
        /// value itself.
        /// </summary>
        private EnumerationMember CreateMember(object obj)
        {
            return new EnumerationMember
            {
                Value = obj,
                Description = GetDescription(obj)
            };
        }
    }
}
