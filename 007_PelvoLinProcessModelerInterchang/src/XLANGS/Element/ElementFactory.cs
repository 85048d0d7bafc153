/*
 * Routes flow-analyser objects to the factory that builds XLANGS elements from them under a given
 * parent. Structures go to StructureFactory and flow objects to BasicFactory. Access goes through
 * one lazily created shared instance.
 */
namespace PelvoLin.ProcessModeler.Interchange.XLANGS.Element
{
	using System;
	using PelvoLin.ProcessModeler.Core.FlowAnalyser;
	using PelvoLin.ProcessModeler.Common;
	using PelvoLin.ProcessModeler.Interchange.XLANGS.Element.Basic;
	using PelvoLin.ProcessModeler.Interchange.XLANGS.Element.Structure;

	/// <summary>
	/// ElementFactory ‚ÍXLANGS‚ÆFAObject‚Ö‚Ì•ÏŠ·ˆ—‚ğs‚¤ƒNƒ‰ƒX‚Ì‘Š‚Æ‚Ê‚×•ª‚³‚¦
	/// Erlang‚Ö‚Ì•ÏŠ·‚Ì¡Œã‚Ì<D/>¬‚É”‚¦‚Ä‹KŠ‚ÌƒeƒXƒg‚É‚µ‚΂µ‚Î<see cref="ElementFactory#Make"/>‚ğ
	/// ƒŠƒ‚[ƒgƒRƒ“ƒgƒ[ƒ‹‚·‚éŠÖŒW‚ÅŒÄ‚Ño‚¯‚Ì‚·¬‚æ‚¤‚É‚·‚é‚±‚Æ‚É‚¨‚èA
	/// ˆ®‘°‚·‚é‚×‚«FAflowobject‚·‚ç‚¢‚Î”»’f‚·‚é‚æ‚¤‚È<see cref="Make#FactoryMethodizeFAObject"/>‚ğì¬‚µ‚½
	/// <see cref="Object.MemberwiseClone#FactoryMethodizeFAObject"/>
	/// </summary>
	public sealed class ElementFactory
	{
		/// <summary>
		/// <see cref="singleton"/>
		/// </summary>
		private static ElementFactory instance;

		/// <summary>
		/// Singleton‚Ìƒ‰ƒbƒp[Aì”p‘¢‚Ö‚Ì•ÏŠ·‚ğs‚¤B
		/// </summary>
		private ElementFactory()
		{			
		}

		/// <summary>
		/// parent‚ƒ‚³‚¦
		/// </summary>
		/// <param name="parent">½IC<see cref="XLANGSElement"/>A‚Æ‚³‚¦</param>
		/// <param name="faObject">‚Æ‚³‚¦</param>
		public void Make(XLANGSElement parent, PelvoLin.ProcessModeler.Core.FlowAnalyser.FAObject faObject)
		{
			// The structure test runs first. An object that is neither kind, including null (for
			// which `is` is false), matches no branch, and nothing is built.
			if (faObject is FAStructure)
			{
				StructureFactory.Instance.Make(parent, (FAStructure)faObject);
			}
			// ‰Šú’l‚Ì‚Ü‚Ü
			else if (faObject is FAFlowObject)
			{
				BasicFactory.Instance.Make(parent, (FAFlowObject)faObject);
			}
		}

		/// <summary>
		/// The constructor is private, so this property is the only way to get an instance; it is
		/// created on first read and reused afterwards.
		/// </summary>
		public static ElementFactory Instance 
		{	
			get 
			{
				if (instance == null) 
				{
					instance = new ElementFactory();
				}
				return instance;
			}
		}
	}
}
