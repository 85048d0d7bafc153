/*
 * Transport object for one row of control_controlattr, which joins a TControl to a
 * TControlAttribute and carries a value and its string form. It is marked INonUpdatable. It
 * exposes its attribute through the RiskControlAttributeData override, so code written against
 * RiskControlValueData reaches the control attribute.
 */
using System;
using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Database.ObjectData;


namespace PelvoLin.ProcessModeler.Database.Transport
{
	/// <summary>
	/// Transport class for TControlControlAttribute.
	/// </summary>
	[System.Serializable]
    public class TControlControlAttribute : RiskControlValueData, INonUpdatable
    {
        private static readonly string tableName = "control_controlattr";		

		private TControl ln_control;
		private TControlAttribute ln_controlattr;

		#region Properties

		public static string TableName
		{
            get
            {
                // Each read builds a ConnectionConfigurations, which reloads the registry, and
                // prefixes the table name with the active connection's schema.
                ConnectionConfig connection = new ConnectionConfigurations().GetActiveConnectionConfig();				
                return connection.SchemaName + "."+ tableName;
            }
        }

		#endregion

		#region Constructors

		/// <summary>
		/// Empty constructor.
		/// </summary>
		public TControlControlAttribute() 
		{
            // Placeholders keep both links non-null for an object created without arguments.
            this.ln_control = new TControl();
            this.ln_controlattr = new TControlAttribute();
		}
		
		/// <summary>
		/// Constructor for new object.
		/// </summary>
		public TControlControlAttribute(
			TControl ln_control, TControlAttribute ln_controlattr,
			string value, string value_string) : this()
		{
            // Replaces the placeholders made by this(). Value and ValueString are inherited
            // properties.
            this.ln_control = ln_control;
            this.ln_controlattr = ln_controlattr;
            this.Value = value;
            this.ValueString = value_string;
        }
		#endregion

        /// <summary>
        /// LnControl.
        /// </summary>
        public virtual TControl LnControl
        {
            get
            {
                return this.ln_control;
            }
            set
            {
                this.ln_control = value;
            }
        }

        /// <summary>
        /// LnControlAttribute.
        /// </summary>
        public virtual TControlAttribute LnControlAttribute
        {
            get
            {
                return this.ln_controlattr;
            }
            set
            {
                this.ln_controlattr = value;
            }
        }

        public override RiskControlAttributeData RiskControlAttributeData
        {
            get
            {
                // Returns the same object as LnControlAttribute, typed as the base attribute
                // class.
                return this.LnControlAttribute;
            }
        }
    }
}
