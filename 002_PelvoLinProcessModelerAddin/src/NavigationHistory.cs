using System;
using System.Collections;
using Microsoft.Office.Interop.Visio;
using Visio = Microsoft.Office.Interop.Visio;
using GlacialComponents.Controls;
using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Addin.Menu;

namespace PelvoLin.ProcessModeler.Addin
{
	/// <summary>
	/// Contains a history of user activity while navigating the document.
	/// </summary>
	public class NavigationHistory
	{
		/// <summary>
		/// index points at the current item and is -1 while the history is empty. Items after index
		/// are forward history reachable with Next.
		/// </summary>
		private VisibleVisioDocument visibleVisioDocument;
		private ArrayList history;
		private int index;

		/// <summary>
		/// Constructs a new empty navigation history.
		/// </summary>
		/// <param name="visibleVisioDocument"> the document for which this history applies
		/// </param>
		public NavigationHistory(VisibleVisioDocument visibleVisioDocument)
		{
			this.visibleVisioDocument = visibleVisioDocument;
			this.history = new ArrayList();
			this.index = -1;
		}

		/// <summary>
		/// Gets the currently selected shapes in the history.
		/// </summary>
		public ArrayList GetSelectedShapes()
		{
			if (index < 0)
			{
				return null;
			}
			// Shapes are looked up by their stored unique ids at the time of the call.
			return ((NavigationItem)history[index]).GetSelectedShapes(visibleVisioDocument);
		}

		/// <summary>
		/// Gets the current view rect in the history.
		/// </summary>
		/// <param name="left"> the view rect's left coordinate.
		/// </param>
		/// <param name="top"> the view rect's top coordinate.
		/// </param>
		/// <param name="width"> the view rect's width.
		/// </param>
		/// <param name="height"> the view rect's height.
		/// </param>
		public void GetViewRect(out double left, out double top, out double width, out double height)
		{
			// An empty history yields an all-zero rect.
			double pLeft = 0, pTop = 0, pWidth = 0, pHeight = 0;
			if (index >= 0)
			{
				((NavigationItem)history[index]).GetViewRect(out pLeft, out pTop, out pWidth, out pHeight);
			}
			left = pLeft;
			top = pTop;
			width = pWidth;
			height = pHeight;
		}

		/// <summary>
		/// Gets current zoom level in the history.
		/// </summary>
		public double GetZoom()
		{
			// Requires index >= 0, since there is no empty-history check here.
			// ShowSelectedHistoryItem only calls it after GetSelectedShapes returned non-null.
			return ((NavigationItem)history[index]).GetZoom();
		}

		/// <summary>
		/// Goes to the next navigation item in the history.
		/// </summary>
		public void Next()
		{
			if (HasNext())
			{
				index++;
				VisioMenu.Instance.UpdateNavigationHistoryMenus();
			}
		}

		/// <summary>
		/// Checks whether there is a next item in the history.
		/// </summary>
		public bool HasNext()
		{
			return index < history.Count - 1;
		}

		/// <summary>
		/// Goes to the previous navigation item in the history.
		/// </summary>
		public void Previous()
		{
			if (HasPrevious())
			{
				index--;
				VisioMenu.Instance.UpdateNavigationHistoryMenus();
			}
		}

		/// <summary>
		/// Checks whether there is a previous item in the history.
		/// </summary>
		public bool HasPrevious()
		{
			// The first item, at index 0, has no previous.
			return index > 0;
		}

		/// <summary>
		/// Adds a new navigation item to the current browsing history.
		/// </summary>
		/// <param name="shapes"> the selected shapes (Visio shapes).
		/// </param>
		/// <param name="left"> the left position of the current view rect.
		/// </param>
		/// <param name="top"> the top position of the current view rect.
		/// </param>
		/// <param name="width"> the width of the current view rect.
		/// </param>
		/// <param name="height"> the height of the current view rect.
		/// </param>
		/// <param name="zoom"> the current zoom level.
		/// </param>
		public void AddNewSelection(ArrayList shapes, double left, double top, double width, double height, double zoom)
		{
			// Without the navigation license the history never changes.
			if (!LicenseManager.GetInstance().IsExecutable(Feature.Navigation))
			{
				return;
			}

			// Re-selecting the current selection records nothing and skips the menu update.
			if (index >= 0 && ((NavigationItem)this.history[index]).AreSelectedShapesEquals(shapes))
			{
				return;
			}
			else if (index < history.Count - 1)
			{
				// Selecting what the next item already holds steps forward instead of discarding
				// the forward history.
				if (((NavigationItem)history[index + 1]).AreSelectedShapesEquals(shapes))
				{
					index++;
				}
				else
				{
					// cut off the end
					history.RemoveRange(index + 1, history.Count - index - 1);
					history.Add(new NavigationItem(shapes, left, top, width, height, zoom));
					index++;
				}
			}
			else if (index < 0 || !((NavigationItem)this.history[index]).AreSelectedShapesEquals(shapes))
			{
				// add new entry in the end only when the selection is different from last entry (GB2481)
				this.history.Add(new NavigationItem(shapes, left, top, width, height, zoom));
				index++;
			}
			VisioMenu.Instance.UpdateNavigationHistoryMenus();
		}

		/// <summary>
		/// Removes a shape from the history.
		/// </summary>
		/// <param name="shape"> the shape to be removed.
		/// </param>
		public void RemoveShape(Shape shape)
		{
			if (!LicenseManager.GetInstance().IsExecutable(Feature.Navigation))
			{
				return;
			}

			ArrayList emptyNavigationItems = new ArrayList();
			// Cleaning up the navigation history for the specified shape
			foreach (NavigationItem historyItem in history)
			{
				historyItem.RemoveShape(shape);
				if (historyItem.IsEmpty())
				{
					// Inserting at the front keeps the indices in descending order, so each
					// RemoveAt below leaves the indices still to be removed valid. Removal is
					// deferred because changing the ArrayList while enumerating it throws.
					emptyNavigationItems.Insert(0, history.IndexOf(historyItem));
				}
			}
			// Removing altogether the empty navigation items

			foreach (int i in emptyNavigationItems)
			{
				//Index needs to be adjusted if the index is less than the current historyitem index
				//otherwise the next pressed will fail to iterate to the next navigable item in the list
				if (index >= i)
				{
					index--;
				}
				history.RemoveAt(i);
			}
			VisioMenu.Instance.UpdateNavigationHistoryMenus();
		}

		public void ShowPreviousSelection()
		{
			if (!LicenseManager.GetInstance().IsExecutable(Feature.Navigation))
			{
				return;
			}

			ArrayList selectedVisioShapes = visibleVisioDocument.VisioDocumentHelper.GetSelectedShapes();
			// With nothing selected, the current item is reshown without stepping back.
			if (selectedVisioShapes.Count > 0)
			{			        
				Previous();
			}
			ShowSelectedHistoryItem();
		}

		public void ShowNextSelection()
		{
			if (!LicenseManager.GetInstance().IsExecutable(Feature.Navigation))
			{
				return;
			}

			// At the end of the history Next does nothing, and the current item is reshown.
			Next();
			ShowSelectedHistoryItem();
		}

		private void ShowSelectedHistoryItem()
		{
			if (!LicenseManager.GetInstance().IsExecutable(Feature.Navigation))
			{
				return;
			}

			ArrayList visioShapes = GetSelectedShapes();
			if (visioShapes != null)
			{
                visibleVisioDocument.VisioDocumentHelper.SelectShapes(visioShapes);
				double pLeft, pTop, pWidth, pHeight;
				GetViewRect(out pLeft, out pTop, out pWidth, out pHeight);
				double x, y, width, height;
                visibleVisioDocument.Window.GetViewRect(out x, out y, out width, out height);
				// Keep the current view position if the stored one lies further out
                if ((pLeft < 0) && (pLeft < x))
				{
					pLeft = x;
					if (pLeft > 0) pLeft = 0;
				}
                if ((pTop < 0) && (pTop < y))
				{
					pTop = y;
					if (pTop > 0) pTop = 0;
				}
						
				// Set View according to stored one
                visibleVisioDocument.Window.SetViewRect(pLeft, pTop, width, height);
				// Set Zoom
                visibleVisioDocument.Window.Zoom = GetZoom();
				// Refresh to display correctly
				visibleVisioDocument.AttributeExplorer.Refresh(false, true);
			}
		}
		
		/// <summary>
		/// An item in the navigation history.
		/// </summary>
		public class NavigationItem
		{
			/// <summary>
			/// Shapes are kept as unique id strings rather than Shape references. visGetOrMakeGUID
			/// assigns a GUID to a shape that has none, so building, comparing or removing an item
			/// may write an id to the shape.
			/// </summary>
			private ArrayList selectedShapes;
			private double pLeft;
			private double pTop;
			private double pWidth;
			private double pHeight;
			private double zoom;

			/// <summary>
			/// Constructs a new navigation item.
			/// </summary>
			/// <param name="shapes"> the selected shapes (Visio shapes).
			/// </param>
			/// <param name="left"> the left position of the new view rect.
			/// </param>
			/// <param name="top"> the top position of the new view rect.
			/// </param>
			/// <param name="width"> the width of the new view rect.
			/// </param>
			/// <param name="height"> the height of the new view rect.
			/// </param>
			/// <param name="zoom"> the new zoom level.
			/// </param>
			public NavigationItem(ArrayList shapes, double left, double top, double width, double height, double zoom)
			{
				selectedShapes = new ArrayList();
				foreach (Visio.Shape shape in shapes)
				{
					selectedShapes.Add(shape.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID));
				}
				this.pLeft = left;
				this.pTop = top;
				this.pWidth = width;
				this.pHeight = height;
				this.zoom = zoom;
			}

			/// <summary>
			/// Gets the selected shapes in this navigation item.
			/// </summary>
			public ArrayList GetSelectedShapes(VisibleVisioDocument visibleVisioDocument)
			{
				ArrayList visioShapes = new ArrayList(selectedShapes.Count);
				foreach (string shapeId in selectedShapes)
				{
					visioShapes.Add(visibleVisioDocument.VisioDocumentHelper.GetShapeByShapeId(shapeId));
				}
				return visioShapes;
			}

			/// <summary>
			/// Checks whether the given array contains the same shapes as stored in this nagivation item.
			/// </summary>
			/// <param name="shapes"> the selected visio shapes to check
			/// </param>
			public bool AreSelectedShapesEquals(ArrayList shapes)
			{
				bool pAreEqual = true;
				// Equality ignores order: the counts must match and every given shape's id must be
				// found among the stored ids.
				if (this.selectedShapes.Count == shapes.Count)
				{
					foreach (Visio.Shape shape in shapes)
					{
						if (!this.selectedShapes.Contains(shape.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID)))
						{
							pAreEqual = false;
							break;
						}
					}
				}
				else
				{
					pAreEqual = false;
				}
				return pAreEqual;
			}

			/// <summary>
			/// Gets the view rect of this navigation item.
			/// </summary>
			/// <param name="left"> the view rect's left coordinate.
			/// </param>
			/// <param name="top"> the view rect's top coordinate.
			/// </param>
			/// <param name="width"> the view rect's width.
			/// </param>
			/// <param name="height"> the view rect's height.
			/// </param>
			public void GetViewRect(out double left, out double top, out double width, out double height)
			{
				left = this.pLeft;
				top = this.pTop;
				width = this.pWidth;
				height = this.pHeight;
			}

			/// <summary>
			/// Gets zoom level of this nagivation item.
			/// </summary>
			public double GetZoom()
			{
				return zoom;
			}

			/// <summary>
			/// Remove shape from selection
			/// </summary>
			public void RemoveShape(Shape shape)
			{
				// Removes the first matching id, and does nothing if the shape is not stored.
				selectedShapes.Remove(shape.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID));
			}

			/// <summary>
			/// Checks if list contains no selectedShapes.
			/// </summary>
			/// <returns></returns>
			public bool IsEmpty()
			{
				return (selectedShapes.Count == 0);
			}
		}
	}
}
