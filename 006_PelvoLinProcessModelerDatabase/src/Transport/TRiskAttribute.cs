/*
 * Transport object for a risk attribute in the riskattr table, marked INonUpdatable. Both
 * constructors pass straight through to RiskControlAttributeData. It supplies the base class with
 * its value list through the LazyValueList override, which is backed by an ArrayList that starts
 * empty.
 */
using System;
using System.Collections;
using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Database.ObjectData;


namespace PelvoLin.ProcessModeler.Database.Transport
{
	/// <summary>
	/// Transport class for TRiskAttribute.
	/// </summary>
	[System.Serializable]
    public class TRiskAttribute : RiskControlAttributeData, INonUpdatable
    {
        private static readonly string tableName = "riskattr";		

		#region Properties

		public static string TableName
		{
            get
            {
                // Each read builds a ConnectionConfigurations, which reloads the registry, and
                // prefixes the table name with the active schema.
                ConnectionConfig connection = new ConnectionConfigurations().GetActiveConnectionConfig();				
                return connection.SchemaName + "."+ tableName;
            }
        }

		#endregion

		#region Constructors

        /// <summary>
        /// Empty constructor.
        /// </summary>
        public TRiskAttribute() : base()
        {
        }

        /// <summary>
        /// Constructor for new attribute.
        /// </summary>
        public TRiskAttribute(string name, string format)
            : base(name, format)
        {
        }

		#endregion
	
        #region AttributeData

        private IList riskRiskAttributeList = new ArrayList();

        protected override IList LazyValueList
        {
            get
            {
                return this.riskRiskAttributeList;
            }
            set
            {
                // The setter replaces the list object rather than copying items into the existing
                // one.
                this.riskRiskAttributeList = value;
            }
        }

        #endregion
    
    }
}
