/*
 * Wraps one BPEL implementation element and a rule type as an import rule violation shown in a
 * message list. The row name is the element's ToString text, the single sub-item is a localized
 * message looked up by a fixed key, and the XML element is the wrapped element's own.
 */
using System.Collections;
using System.Xml;

using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.Util;


namespace PelvoLin.ProcessModeler.Interchange.BPEL
{
	/// <summary>
	/// BPELインポートRule違反を表すクラス。
	/// </summary>
	public class BPELImportRuleViolation : ImportRuleViolation
	{
		//--------------------------------------
		// メンバ
		//--------------------------------------

		/// <summary>
		/// 違反行が指す<see cref="BPELImplementationElement"/>。
		/// </summary>
		private BPELImplementationElement implementationElement;

		/// <summary>
		/// Rule違反の種類。
		/// </summary>
		private BPELImportRuleType ruleType;


		//--------------------------------------
		// コンストラクタ
		//--------------------------------------

		/// <summary>
		/// コンストラクタ。
		/// </summary>
		/// <param name="implementationElement">違反行のエレメント</param>
		/// <param name="ruleType">rule違反の種類</param>
		public BPELImportRuleViolation(BPELImplementationElement implementationElement, BPELImportRuleType ruleType)
		{
			// The element is stored without a null check, and Name and XmlElement both dereference
			// it, so a null argument only fails when one of those properties is read.
			this.implementationElement = implementationElement;
			// No member of this class reads the rule type, so every violation built here shows the
			// same sub-item text whatever type it was given.
			this.ruleType = ruleType;
		}


		//--------------------------------------
		// ImportRuleViolationの抽象メンバの実装
		//--------------------------------------

		/// <summary>
		/// <see cref="XmlMessageListItem.Name"/>
		/// </summary>
		public override string Name
		{
			get 
			{
				return implementationElement.ToString();
			}
		}

		/// <summary>
		/// <see cref="XmlMessageListItem.SubItems"/>
		/// </summary>
		public override ArrayList SubItems
		{
			get
			{
				// A new list is built on every read, so a caller that changes the returned list
				// does not affect later reads.
				ArrayList arr = new ArrayList();
				arr.Add(CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.import.rule.unassignalble.element"));
				return arr;
			}
		}

		
		/// <summary>
		/// <see cref="XmlMessageListItem.XmlElement"/>
		/// </summary>
		public override XmlElement XmlElement
		{
			get
			{
				return implementationElement.XmlElement;
			}
		}
    }
}
