using System.Collections;
using System.Xml;

using PelvoLin.ProcessModeler.Core.Util;


namespace PelvoLin.ProcessModeler.Interchange
{
	/// <summary>
	/// インポートRule違反を表す抽象クラス。
	/// メッセージリストに表示される項目。
	/// </summary>
	public abstract class ImportRuleViolation : XmlMessageListItem
	{
		//--------------------------------------
		// 公開プロパティ
		//--------------------------------------

		/// <summary>
		/// 行の先頭に表示される文字列。
		/// </summary>
        public abstract string Name { get; }

		/// <summary>
		/// 要素の子として表示されるリスト。
		/// </summary>
		public abstract ArrayList SubItems { get; }

		/// <summary>
		/// 違反行が指す実行言語の要素。
		/// </summary>
		public abstract XmlElement XmlElement { get; }
	}
}
