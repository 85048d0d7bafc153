using System;
using System.Collections;
using System.Drawing;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Common.Progress;
using Office = Microsoft.Office.Core;
using Interop.PowerPoint;
using System.Windows.Forms;

namespace PelvoLin.ProcessModeler.OfficeInterface.Import.PowerPointImport
{
	/// <summary>
	/// Einlesen von PowerPointSlide.
	/// </summary>
	public class PowerPointImportPage : OfficeImportPage
	{
		/// <summary>
		/// Hilfsklasse um ein Shape über den ProgressForm laden.
		/// </summary>
		private class ShapesLoader : IJobExecutor
		{
			/// <summary>
			/// Die PowerPoint Page, zu der die Shapes kommen sollen.
			/// </summary>
			private PowerPointImportPage powerPointImportPage;

			/// <summary>
			/// Der Enumerator der Shapes der PowerPoint-Seite powerPointImportPage.
			/// </summary>
			private IEnumerator powerPointShapes;

			/// <summary>
			/// Anzahl alle Jobs.
			/// </summary>
			private int jobsTotal;

			/// <summary>
			/// Anzahl ausgefuehrter Jobs.
			/// </summary>
			private int jobsExecuted;

			/// <summary>
			/// Konstruktor.
			/// </summary>
			/// <param name="powerPointImportPage">Die PowerPointSeite.</param>
			public ShapesLoader(PowerPointImportPage powerPointImportPage)
			{
				this.powerPointImportPage = powerPointImportPage;

				// PowerPoint shape collections are 1-based, so the loop runs from 1 to Count
				// inclusive.
				Shapes shapes = powerPointImportPage.PowerPointSlide.Shapes;
				ArrayList shapeArray = new ArrayList();
				for ( int i=1; i<=shapes.Count; i++ ) 
				{
					// The shapes are copied into a list first so that Count is fixed before
					// loading starts; ungrouping during loading changes the slide's own
					// collection.
					shapeArray.Add(shapes.Item(i) as object);
				}

				this.powerPointShapes = shapeArray.GetEnumerator();
				// The total counts only top-level shapes, while grouped members are loaded inside
				// a single step.
				this.jobsTotal = shapeArray.Count;
			}

			/// <summary>
			/// Läd das aktuelle Shape und setzt den Enumerator auf den nächsten Wert.
			/// </summary>
			/// <returns>true wenn noch Shapes existieren, sonst false.</returns>
			public bool Next()
			{
				// Each call loads one top-level shape and returns false once all are done; the
				// progress form keeps calling until then.
				if ( powerPointShapes.MoveNext() )
				{
					LoadShape((Interop.PowerPoint.Shape)powerPointShapes.Current);
					jobsExecuted++;
					return true;
				}
				return false;
			}

			/// <summary>
			/// Anzahl der zu ladenden Shapes.
			/// </summary>
			public int Count
			{
				get
				{
					return jobsTotal;
				}
			}


			/// <summary>
			/// Information über den aktuellen Job.
			/// </summary>
			public string JobInfo
			{
				get
				{
					return powerPointImportPage.Name;
				}
			}


			/// <summary>
			/// Anzahl importierten Objekte.
			/// </summary>
			public string Statistic1
			{
				get
				{
					return jobsExecuted.ToString();
				}
			}


			/// <summary>
			/// Anzahl zu importierender Objekte.
			/// </summary>
			public string Statistic2
			{
				get
				{
					return this.Count.ToString();
				}
			}

			/// <summary>
			/// Überschrift für JobInfo.
			/// </summary>
			public string JobInfoCaption
			{
				get
				{
					return OfficeInterfaceResourceHelper.Instance.GetStringValue("import.powerpoint.slide");
				}
			}


			/// <summary>
			/// Überschrift für Statistic1.
			/// </summary>
			public string Statistic1Caption
			{
				get
				{
					return OfficeInterfaceResourceHelper.Instance.GetStringValue("import.imported");;
				}
			}


			/// <summary>
			/// Überschrift für Statistic2.
			/// </summary>
			public string Statistic2Caption
			{
				get
				{
					return OfficeInterfaceResourceHelper.Instance.GetStringValue("import.total");;
				}
			}


			/// <summary>
			/// Recusiv alle Shapes laden.
			/// </summary>
			/// <param name="powerPointShapeRange">Die PowerPointShapes.</param>
			private void LoadShapes(ShapeRange powerPointShapeRange)
			{
				if ( powerPointShapeRange.Count > 0 ) 
				{
					// Members are walked from the last index to the first, so with three items the
					// order is 3, 2, 1.
					for ( int i = powerPointShapeRange.Count; i >= 1; i-- ) 
					{
						LoadShape(powerPointShapeRange.Item(i));
					}
				}
			}


			/// <summary>
			/// Das PowerPoint-Shape in ein OfficeImportShape übersetzten.
			/// </summary>
			/// <param name="powerPointShape">Das PowerPoint-Shape.</param>
			private void LoadShape(Interop.PowerPoint.Shape powerPointShape)
			{
				// Ungrouping changes the open presentation; a group containing no known shape is
				// kept whole and imported as one shape.
				if ( Ungroup(powerPointShape) ) 
				{
					// Auto-Shape mit Text in die Gruppierung
					bool handled = false;
					ShapeRange shapeRange = powerPointShape.Ungroup();
					// A group made of exactly one text box and one other shape becomes a single
					// shape that takes the text box's text.
					if ( shapeRange.Count == 2 ) 
					{
						if ( shapeRange.Item(1).Type == Office.MsoShapeType.msoTextBox 
							&& shapeRange.Item(2).Type != Office.MsoShapeType.msoTextBox ) 
						{
							powerPointImportPage.CreateImportShape(shapeRange.Item(2), shapeRange.Item(1).TextFrame);
							handled = true;
						} 
						else if ( shapeRange.Item(2).Type == Office.MsoShapeType.msoTextBox
							&& shapeRange.Item(1).Type != Office.MsoShapeType.msoTextBox ) 
						{
							powerPointImportPage.CreateImportShape(shapeRange.Item(1), shapeRange.Item(2).TextFrame);
							handled = true;
						}
					} 
					// Any other group layout is loaded member by member, recursing into nested
					// groups.
					if ( !handled ) 
					{
						LoadShapes(shapeRange);
					}
				} 
				else
				{
					powerPointImportPage.CreateImportShape(powerPointShape, powerPointShape.TextFrame);
				}
			}


			/// <summary>
			/// Ermittelt, ob eine Gruppe aufzulösen ist.
			/// </summary>
			/// <param name="excelShape">Das Shape.</param>
			/// <returns>true wenn die Gruppe bekannte Shapes enthält und aufgelöst werden soll.</returns>
			private bool Ungroup(Interop.PowerPoint.Shape excelShape)
			{
				// A group is ungrouped if any of its members, at any depth, is a known shape type.
				if (excelShape.Type != Office.MsoShapeType.msoGroup )
				{
					return false;
				}
				for ( int i = 1; i <= excelShape.GroupItems.Count; i++ ) 
				{
					Interop.PowerPoint.Shape tempExcelShape = excelShape.GroupItems.Item(i);
					if ( PowerPointImportShape.IsKnownShape(tempExcelShape.Type) || Ungroup(tempExcelShape) ) 
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Das aktuelle PowerPointSlide.
		/// </summary>
		private Interop.PowerPoint.Slide powerPointSlide;

		/// <summary>
		/// Shape-Register.
		/// </summary>
		private Hashtable shapeRegistry = new Hashtable();

		/// <summary>
		/// Konstruktor.
		/// </summary>
		/// <param name="powerPointSlide">Die PowerPoint-Seite.</param>
		/// <param name="powerPointPageSetup">Das Layout.</param>
		/// <param name="icon">Das Icon.</param>
		/// <param name="silent">Interface sichtbar/unsichtbar?</param>
		public PowerPointImportPage(Interop.PowerPoint.Slide powerPointSlide, Interop.PowerPoint.PageSetup powerPointPageSetup, Icon icon, bool silent) : base(powerPointSlide.Name, ImportConstants.OfficeUnit2mm(powerPointPageSetup.SlideWidth), ImportConstants.OfficeUnit2mm(powerPointPageSetup.SlideHeight), 0d, 0d, 0d, 0d)
		{
			this.powerPointSlide = powerPointSlide;

			ShapesLoader shapesLoader = new ShapesLoader(this);
			ProgressForm progressForm = new ProgressForm(shapesLoader, true, false, string.Format(OfficeInterfaceResourceHelper.Instance.GetStringValue("import.import.shapes"), OfficeInterfaceResourceHelper.Instance.GetStringValue("import.powerpoint")), icon);

			// Cancelling the shape dialog stops the whole import through the exception; the
			// connectors are then never linked.
			if (progressForm.ShowDialog(silent) == DialogResult.Cancel)
			{
				throw new ImportCanceledException();
			}
			// Connectors can only be linked once every shape on the slide is in the registry, so
			// this must run after loading.
			UpdateConnectors();
		}


		/// <summary>
		/// Die PowerPowerPageSlide.
		/// </summary>
		public Interop.PowerPoint.Slide PowerPointSlide
		{
			get
			{
				return this.powerPointSlide;
			}
		}


		/// <summary>
		/// Erzeugt aus der Zeichnungsform ein ImportShape.
		/// </summary>
		/// <param name="powerPointShape">Die Zeichnungsform.</param>
		/// <param name="powerPointTextFrame">Die Text.</param>
		private void CreateImportShape(Interop.PowerPoint.Shape powerPointShape, Interop.PowerPoint.TextFrame powerPointTextFrame)
		{
			PowerPointImportShape powerPointImportShape = PowerPointImportShape.Make(powerPointShape, powerPointTextFrame, this);
			// Shape names act as the registry key and must be unique per slide; a duplicate name
			// is changed on the shape itself.
			if ( shapeRegistry.Contains(ShapeId(powerPointShape)) ) 
			{
				// Fehlerprophlyaxe
				int addno = 1;
				bool ignore = false;
				while ( shapeRegistry.Contains(ShapeId(powerPointShape)) || ignore ) 
				{
					try
					{
						// The suffix builds on the current name on each pass, so "Box" becomes
						// "Box1" and then "Box12" on the next try.
						powerPointShape.Name = powerPointShape.Name + addno;
						ignore = false;
					}
					catch
					{
						// A rename that fails sets ignore and ends the renaming; the shape then
						// keeps its duplicate name.
						ignore = true;
						break;
					}
					addno++;
				}
			}
			// The key is read again after any renaming, so it holds the new unique name.
			if ( !shapeRegistry.Contains(ShapeId(powerPointShape)) )
			{
				shapeRegistry.Add(ShapeId(powerPointShape), powerPointImportShape);
			}
			AddOfficeImportShape(powerPointImportShape);
		}


		/// <summary>
		/// Diese Funktiion sucht nach Verbindungen, welche nicht geupdatet wurden.
		/// </summary>
		private void UpdateConnectors()
		{
			// Only connectors whose begin or end shape is in the registry get linked; other ends
			// stay null.
			foreach ( PowerPointImportShape powerPointImportShape in shapeRegistry.Values ) 
			{
				if ( powerPointImportShape is PowerPointImportConnectorShape ) 
				{
					ConnectorFormat connectorFormat = ((PowerPointImportConnectorShape)powerPointImportShape).PowerPointConnectorFormat;
					if ( connectorFormat.BeginConnected == Office.MsoTriState.msoTrue
						&& shapeRegistry.Contains(ShapeId(connectorFormat.BeginConnectedShape))) 
					{
						((PowerPointImportConnector)powerPointImportShape).SetBegin((PowerPointImportShape)shapeRegistry[ShapeId(connectorFormat.BeginConnectedShape)]);
					}
					if ( connectorFormat.EndConnected == Office.MsoTriState.msoTrue
						&& shapeRegistry.Contains(ShapeId(connectorFormat.EndConnectedShape))) 
					{
						((PowerPointImportConnector)powerPointImportShape).SetEnd((PowerPointImportShape)shapeRegistry[ShapeId(connectorFormat.EndConnectedShape)]);
					}
				}
			}
		}
		

		/// <summary>
		/// ID des Shapes generieren.
		/// </summary>
		/// <param name="powerPointShape">Shape.</param>
		/// <returns>ID.</returns>
		private string ShapeId(Interop.PowerPoint.Shape powerPointShape)
		{
			// The shape name is the ID, so it must be read after any renaming done in
			// CreateImportShape.
			return powerPointShape.Name;
		}
	}
}
