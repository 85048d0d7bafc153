// Stand-in for the event delegates of the Visio type library (Microsoft.Office.Interop.Visio
// EApplication_*EventHandler) that the add-in subscribes to on the Application.
namespace Microsoft.Office.Interop.Visio
{
	public delegate void EApplication_DocumentCreatedEventHandler(Document doc);
	public delegate void EApplication_DocumentOpenedEventHandler(Document doc);
	public delegate void EApplication_DocumentSavedEventHandler(Document doc);
	public delegate void EApplication_DocumentSavedAsEventHandler(Document doc);
	public delegate void EApplication_DocumentChangedEventHandler(Document doc);
	public delegate void EApplication_BeforeDocumentCloseEventHandler(Document doc);
	public delegate void EApplication_BeforeDocumentSaveEventHandler(Document doc);
	public delegate void EApplication_BeforeDocumentSaveAsEventHandler(Document doc);

	public delegate void EApplication_PageAddedEventHandler(Page Page);
	public delegate void EApplication_PageChangedEventHandler(Page Page);
	public delegate void EApplication_BeforePageDeleteEventHandler(Page Page);

	public delegate void EApplication_ShapeAddedEventHandler(Shape Shape);
	public delegate void EApplication_BeforeShapeDeleteEventHandler(Shape Shape);
	public delegate void EApplication_ShapeParentChangedEventHandler(Shape Shape);
	public delegate void EApplication_TextChangedEventHandler(Shape Shape);
	public delegate void EApplication_BeforeShapeTextEditEventHandler(Shape Shape);
	public delegate void EApplication_ShapeExitedTextEditEventHandler(Shape Shape);

	public delegate void EApplication_CellChangedEventHandler(Cell Cell);

	public delegate void EApplication_ConnectionsAddedEventHandler(Connects Connects);
	public delegate void EApplication_ConnectionsDeletedEventHandler(Connects Connects);

	public delegate void EApplication_WindowActivatedEventHandler(Window Window);
	public delegate void EApplication_WindowOpenedEventHandler(Window Window);
	public delegate void EApplication_BeforeWindowClosedEventHandler(Window Window);
	public delegate void EApplication_WindowTurnedToPageEventHandler(Window Window);
	public delegate void EApplication_SelectionChangedEventHandler(Window Window);
	public delegate void EApplication_ViewChangedEventHandler(Window Window);

	public delegate void EApplication_VisioIsIdleEventHandler(Application app);
	public delegate void EApplication_BeforeQuitEventHandler(Application app);
	public delegate void EApplication_AppDeactivatedEventHandler(Application app);
	public delegate void EApplication_BeforeModalEventHandler(Application app);

	public delegate void EApplication_MouseMoveEventHandler(int Button, int KeyButtonState, double x, double y, ref bool CancelDefault);
	public delegate void EApplication_MouseUpEventHandler(int Button, int KeyButtonState, double x, double y, ref bool CancelDefault);

	public delegate void EApplication_EnterScopeEventHandler(Application app, int nScopeID, string bstrDescription);
	public delegate void EApplication_ExitScopeEventHandler(Application app, int nScopeID, string bstrDescription, bool bErrOrCancelled);
}
