namespace PelvoLin.ProcessModeler.Addin.Util
{
    using System;
    using PelvoLin.ProcessModeler.Addin.Preference;
    using PelvoLin.ProcessModeler.Common.Logger;
    using PelvoLin.ProcessModeler.Core.Util;
    using Microsoft.Office.Interop.Visio;

    /// <summary>
    /// This class contains helper functions for creating,
    /// applying and other themes related tasks
    /// </summary>
    public class ThemeHelper
    {
        #region fields

        /// <summary>
        /// Indicates no color theme has been chosen
        /// </summary>
        public const string THEME_COLORS_NONE = "itpThemeColorsNone";

        /// <summary>
        /// Indicates the orange color theme has been chosen
        /// </summary>
        public const string THEME_COLORS_ORANGE = "itpThemeColorsOrange";

        /// <summary>
        /// Indicates the green color theme has been chosen
        /// </summary>
        public const string THEME_COLORS_GREEN = "itpThemeColorsGreen";

        /// <summary>
        /// Indicates the blackWhite color theme has been chosen
        /// </summary>
        public const string THEME_COLORS_BLACKWHITE = "itpThemeColorsBlackWhite";

        /// <summary>
        /// Indicates the blue color theme has been chosen
        /// </summary>
        public const string THEME_COLORS_BLUE = "itpThemeColorsBlue";

        /// <summary>
        /// Indicates no effect theme has been chosen
        /// </summary>
        public const string THEME_EFFECTS_NONE = "itpThemeEffectsNone";

        /// <summary>
        /// Indicates that the facelift effect theme has been chosen
        /// </summary>
        public const string THEME_EFFECTS_FACELIFT = "itpThemeEffectsFacelift";

        /// <summary>
        /// This Singleton instance of the theme Helper
        /// </summary>
        private static ThemeHelper instance;

        #endregion fields

        #region constructors

        /// <summary>
        /// The constructor is private because its a singleton
        /// </summary>
        private ThemeHelper()
        {
        }

        #endregion constructors

        #region properties

        /// <summary>
        ///  Gets the instance of the theme helper which is always the same 
        /// </summary>
        public static ThemeHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ThemeHelper();
                }

                return instance;
            }
        }

        #endregion properties

        #region methods

        /// <summary>
        /// Given a visio document this method first creates all the itp themes
        /// and then applies them to the document 
        /// </summary>
        /// <param name="doc">the visio document</param>
        public void CreateAndApplyThemes(Document doc)
        {
            // The themes must exist before they are applied, because ApplyThemes finds them by
            // NameU and falls back to "no theme" when no master matches.
            this.CreateThemes(doc);
            // Runs even if some themes failed to be created. Their failures were only logged, so
            // the pages then get no theme of that kind.
            this.ApplyThemes(doc);
        }

        /// <summary>
        /// Given a visio document this methods create all themes that the application provides
        /// </summary>
        /// <param name="doc">the visio document</param>
        public void CreateThemes(Document doc)
        {
            // Each Create method returns an existing master with the same NameU instead of adding
            // a second one, so calling this again on the same document adds no duplicates. The
            // returned masters are not used here.
            CreateOrangeColorTheme(doc);
            CreateGreenColorTheme(doc);
            CreateBlueColorTheme(doc);
            CreateFaceliftEffectTheme(doc);
            // No master is ever created for THEME_COLORS_NONE or THEME_EFFECTS_NONE. Choosing
            // "none" in the preferences therefore resolves to null in ApplyThemes.
            CreateBlackAndWhiteColorTheme(doc);
        }

        /// <summary>
        /// Given a visio document this method applies the themes that are set in the prefereces
        /// </summary>
        /// <param name="doc">the visio document</param>
        public void ApplyThemes(Document doc)
        {
            // get Page Color Theme
            Master theme = ThemeHelper.GetDefaultThemeColors(doc);

            // get Page Effect Theme
            Master effektTheme = ThemeHelper.GetDefaultThemeEffects(doc);

            // catch the current State
            short state = doc.Application.AlertResponse;

            // if one page can not be changed with the thems ignore it
            doc.Application.AlertResponse = 1;

            // apply themes
            foreach (IVPage page in doc.Pages)
            {
                // A failure on one page is swallowed so the remaining pages are still themed and
                // the loop goes on to restore the saved AlertResponse.
                try
                {
                    // The cast to object gives both branches of the conditional a common type. A
                    // missing master means the page is explicitly set to no colour theme, not left
                    // unchanged.
                    page.ThemeColors = theme == null ? (object)VisThemeColors.visThemeColorsNone : theme;
                    // The effect theme is handled the same way: no matching master sets
                    // visThemeEffectsNone.
                    page.ThemeEffects = effektTheme == null ? (object)VisThemeEffects.visThemeEffectsNone : effektTheme;
                }
                catch
                {
                }
            }

            // set the current user state
            doc.Application.AlertResponse = state;
        }

        /// <summary>
        /// Returns a localized value for the given theme constant
        /// </summary>
        /// <param name="s">the theme constant</param>
        /// <returns>the localized value</returns>
        public static string GetLocalizedStringByThemeConstant(string s)
        {
            // This is the fallback for any string that matches no case, including null. An unknown
            // constant, even an effect one, therefore yields the text of the "no colour theme"
            // entry.
            string result = CoreResourceHelper.Instance.GetStringValue("pm.themes.color.none");

            switch (s)
            {
                case THEME_COLORS_NONE:
                    result = CoreResourceHelper.Instance.GetStringValue("pm.themes.color.none");
                    break;

                case THEME_COLORS_BLACKWHITE:
                    result = CoreResourceHelper.Instance.GetStringValue("pm.themes.color.blackwhite");
                    break;

                case THEME_COLORS_GREEN:
                    result = CoreResourceHelper.Instance.GetStringValue("pm.themes.color.green");
                    break;

                case THEME_COLORS_BLUE:
                    result = CoreResourceHelper.Instance.GetStringValue("pm.themes.color.blue");
                    break;

                case THEME_COLORS_ORANGE:
                    result = CoreResourceHelper.Instance.GetStringValue("pm.themes.color.orange");
                    break;

                case THEME_EFFECTS_NONE:
                    result = CoreResourceHelper.Instance.GetStringValue("pm.themes.effect.none");
                    break;

                case THEME_EFFECTS_FACELIFT:
                    result = CoreResourceHelper.Instance.GetStringValue("pm.themes.effect.facelift");
                    break;
            }

            return result;
        }

        /// <summary>
        /// This method gets the current default page theme.
        /// If the user has choosen none it returns null.
        /// </summary>
        /// <param name="doc">the Visio Document</param>
        /// <returns>the page theme if one was set, otherwise null</returns>
        private static Master GetDefaultThemeColors(Document doc)
        {
            // The stored preference is compared with the universal name, not the localized display
            // name. The first master with that NameU wins. A value with no matching master, such
            // as THEME_COLORS_NONE, yields null.
            string theme = Preferences.Instance.GetString(Preferences.EntryId.ThemeColors);

            foreach (Master m in doc.Masters)
            {
                if (m.NameU == theme)
                {
                    return m;
                }
            }

            // No Theme Found
            return null;
        }

        /// <summary>
        /// This method gets the current default effect theme.
        /// If the user has choosen none it returns null.
        /// </summary>
        /// <param name="doc">the Visio Document</param>
        /// <returns>the effect theme if one was set, otherwise null</returns>
        private static Master GetDefaultThemeEffects(Document doc)
        {
            // This works like GetDefaultThemeColors but reads the effects preference, so the
            // effect theme falls back to "none" on its own.
            string theme = Preferences.Instance.GetString(Preferences.EntryId.ThemeEffects);

            foreach (Master m in doc.Masters)
            {
                if (m.NameU == theme)
                {
                    return m;
                }
            }

            // No theme found
            return null;
        }

        /// <summary>
        /// Creates the orange color theme for the itpVisio application
        /// </summary>
        /// <param name="targetDocument">the document in which the color theme should be created</param>
        /// <returns>the created master, null if some exception was thrown</returns>
        private static Master CreateOrangeColorTheme(Document targetDocument)
        {
            Master result = null;

            // check for existing master for theme
            foreach (Master themeMaster in targetDocument.Masters)
            {
                // The lookup uses NameU, which does not change with the UI language. An existing
                // master is returned as it is, so changing the colour values below does not update
                // documents that already contain this theme.
                if (themeMaster.NameU == THEME_COLORS_ORANGE)
                {
                    return themeMaster;
                }
            }

            try
            {
                // create the theme
                result = targetDocument.Masters.AddEx(VisMasterTypes.visTypeThemeColors);
                // NameU is the key that the lookups and the preferences match on. Name is only the
                // localized text shown to the user.
                result.NameU = THEME_COLORS_ORANGE;
                result.Name = GetLocalizedStringByThemeConstant(THEME_COLORS_ORANGE);

                // aka set theme values
                Master themeMaster = result.Open();
                // Every value is a ShapeSheet formula, not a plain colour, because it is written
                // through FormulaU. It must stay in a form like "RGB(255,220,150)".
                string themeFillColor = "RGB(255,220,150)";
                string themeFillColor2 = "RGB(255,255,255)";
                string themeTextColor = "RGB(0,0,0)"; // black (mso-theme-color:text-1
                string themeLineColor = "RGB(59,59,59)"; // gray (mso-theme-color: text-2 
                string themeConnectorColor = "RGB(59,59,59)"; // gray
                string themeShadowColor = "RGB(179,179,179)"; // gray
                // This value is passed to FormulaU like the others, so it must hold a valid
                // formula string.
                string themeAccentColor = Constants.ITP_COLOR; // orange
                string themeAccentColor2 = "RGB(249,196,115)"; // orange
                string themeAccentColor3 = "RGB(251,218,168)"; // orange (mso-theme-color: accen3)
                string themeAccentColor4 = "RGB(150,150,150)"; // gray (mso-theme-color: accent1)
                string themeAccentColor5 = "RGB(128,128,128)"; // gray

                // Visio collections are 1-based, so this is the first shape in the opened copy of
                // the master. Its User cells carry the theme values.
                Shape shp = themeMaster.Shapes[1];

                // SetUserCell catches and logs its own errors. A cell that cannot be set is
                // skipped and the remaining cells are still written.
                SetUserCell(shp, "msvThemeFillColor", themeFillColor);
                SetUserCell(shp, "msvThemeFillColor2", themeFillColor2);
                SetUserCell(shp, "msvThemeTextColor", themeTextColor);
                SetUserCell(shp, "msvThemeLineColor", themeLineColor);
                SetUserCell(shp, "msvThemeConnectorColor", themeConnectorColor);
                SetUserCell(shp, "msvThemeShadowColor", themeShadowColor);
                SetUserCell(shp, "msvThemeAccentColor", themeAccentColor);
                SetUserCell(shp, "msvThemeAccentColor2", themeAccentColor2);
                SetUserCell(shp, "msvThemeAccentColor3", themeAccentColor3);
                SetUserCell(shp, "msvThemeAccentColor4", themeAccentColor4);
                SetUserCell(shp, "msvThemeAccentColor5", themeAccentColor5);
                // Closing the copy returned by Open writes the edited cells back into the master.
                themeMaster.Close();
            }
            catch (Exception e)
            {
                // Only the message is logged. If AddEx had already succeeded, the master stays in
                // the document and is returned even though its names or values may be incomplete.
                PMLogger.Instance.ErrorLog(e.Message);
            }

            // The result is null only when AddEx itself failed. Otherwise it is the new master.
            return result;   
        }

        /// <summary>
        /// Creates the black and white color theme for the itpVisio application
        /// </summary>
        /// <param name="targetDocument">the document in which the color theme should be created</param>
        /// <returns>the created master, null if some exception was thrown</returns>
        private static Master CreateBlackAndWhiteColorTheme(Document targetDocument)
        {
            // This follows the same pattern as the orange theme, keyed on THEME_COLORS_BLACKWHITE.
            Master result = null;

            // check for existing master for theme
            foreach (Master themeMaster in targetDocument.Masters)
            {
                if (themeMaster.NameU == THEME_COLORS_BLACKWHITE)
                {
                    return themeMaster;
                }
            }

            try
            {
                // create the theme
                result = targetDocument.Masters.AddEx(VisMasterTypes.visTypeThemeColors);
                result.NameU = THEME_COLORS_BLACKWHITE;
                result.Name = GetLocalizedStringByThemeConstant(THEME_COLORS_BLACKWHITE);

                // aka set theme values
                Master themeMaster = result.Open();
                // All colours here are black, white or grey, and they keep the same cell layout as
                // the coloured themes.
                string themeFillColor = "RGB(255,255,255)";
                string themeFillColor2 = "RGB(255,255,255)";
                string themeTextColor = "RGB(0,0,0)"; // black (mso-theme-color:text-1
                string themeLineColor = "RGB(0,0,0)"; // black (mso-theme-color: text-2 
                string themeConnectorColor = "RGB(0,0,0)"; // black
                string themeShadowColor = "RGB(179,179,179)"; // gray
                string themeAccentColor = "RGB(221,221,221)";
                string themeAccentColor2 = "RGB(192,192,192)"; // (mso-theme-color: accent2)
                string themeAccentColor3 = "RGB(178,178,178)"; // (mso-theme-color: accent3)
                string themeAccentColor4 = "RGB(150,150,150)"; // gray (mso-theme-color: accent1)
                string themeAccentColor5 = "RGB(128,128,128)"; // gray

                Shape shp = themeMaster.Shapes[1];

                SetUserCell(shp, "msvThemeFillColor", themeFillColor);
                SetUserCell(shp, "msvThemeFillColor2", themeFillColor2);
                SetUserCell(shp, "msvThemeTextColor", themeTextColor);
                SetUserCell(shp, "msvThemeLineColor", themeLineColor);
                SetUserCell(shp, "msvThemeConnectorColor", themeConnectorColor);
                SetUserCell(shp, "msvThemeShadowColor", themeShadowColor);
                SetUserCell(shp, "msvThemeAccentColor", themeAccentColor);
                SetUserCell(shp, "msvThemeAccentColor2", themeAccentColor2);
                SetUserCell(shp, "msvThemeAccentColor3", themeAccentColor3);
                SetUserCell(shp, "msvThemeAccentColor4", themeAccentColor4);
                SetUserCell(shp, "msvThemeAccentColor5", themeAccentColor5);
                themeMaster.Close();
            }
            catch (Exception e)
            {
                PMLogger.Instance.ErrorLog(e.Message);
            }

            return result;
        }

        /// <summary>
        /// Creates the green color theme for the itpVisio application
        /// </summary>
        /// <param name="targetDocument">the document in which the color theme should be created</param>
        /// <returns>the created master, null if some exception was thrown</returns>
        private static Master CreateGreenColorTheme(Document targetDocument)
        {
            // This follows the same pattern as the orange theme, keyed on THEME_COLORS_GREEN.
            Master result = null;

            // check for existing master for theme
            foreach (Master themeMaster in targetDocument.Masters)
            {
                if (themeMaster.NameU == THEME_COLORS_GREEN)
                {
                    return themeMaster;
                }
            }

            try
            {
                // create the theme
                result = targetDocument.Masters.AddEx(VisMasterTypes.visTypeThemeColors);
                result.NameU = THEME_COLORS_GREEN;
                result.Name = GetLocalizedStringByThemeConstant(THEME_COLORS_GREEN);

                // aka set theme values
                Master themeMaster = result.Open();
                string themeFillColor = "RGB(185,225,140)"; 
                string themeFillColor2 = "RGB(255,255,255)"; 
                string themeTextColor = "RGB(0,0,0)"; //black (mso-theme-color:text-1
                string themeLineColor = "RGB(59,59,59)"; //gray (mso-theme-color: text-2 
                string themeConnectorColor = "RGB(59,59,59)"; //gray
                string themeShadowColor = "RGB(179,179,179)"; //gray
                string themeAccentColor = "RGB(97,148,39)"; // green
                string themeAccentColor2 = "RGB(172,219,121)"; // green
                string themeAccentColor3 = "RGB(198,230,162)"; // green (mso-theme-color: accen3)
                string themeAccentColor4 = "RGB(150,150,150)"; // gray (mso-theme-color: accent1)
                string themeAccentColor5 = "RGB(128,128,128)"; //gray

                Shape shp = themeMaster.Shapes[1];

                SetUserCell(shp, "msvThemeFillColor", themeFillColor);
                SetUserCell(shp, "msvThemeFillColor2", themeFillColor2);
                SetUserCell(shp, "msvThemeTextColor", themeTextColor);
                SetUserCell(shp, "msvThemeLineColor", themeLineColor);
                SetUserCell(shp, "msvThemeConnectorColor", themeConnectorColor);
                SetUserCell(shp, "msvThemeShadowColor", themeShadowColor);
                SetUserCell(shp, "msvThemeAccentColor", themeAccentColor);
                SetUserCell(shp, "msvThemeAccentColor2", themeAccentColor2);
                SetUserCell(shp, "msvThemeAccentColor3", themeAccentColor3);
                SetUserCell(shp, "msvThemeAccentColor4", themeAccentColor4);
                SetUserCell(shp, "msvThemeAccentColor5", themeAccentColor5);
                themeMaster.Close();
            }
            catch (Exception e)
            {
                PMLogger.Instance.ErrorLog(e.Message);
            }

            return result;
        }

        /// <summary>
        /// Creates the blue color theme for the itpVisio application
        /// </summary>
        /// <param name="targetDocument">the document in which the color theme should be created</param>
        /// <returns>the created master, null if some exception was thrown</returns>
        private static Master CreateBlueColorTheme(Document targetDocument)
        {
            // This follows the same pattern as the orange theme, keyed on THEME_COLORS_BLUE.
            Master result = null;

            // check for existing master for theme
            foreach (Master themeMaster in targetDocument.Masters)
            {
                if (themeMaster.NameU == THEME_COLORS_BLUE)
                {
                    return themeMaster;
                }
            }

            try
            {
                // create the theme
                result = targetDocument.Masters.AddEx(VisMasterTypes.visTypeThemeColors);
                result.NameU = THEME_COLORS_BLUE;
                result.Name = GetLocalizedStringByThemeConstant(THEME_COLORS_BLUE);

                // aka set theme values
                Master themeMaster = result.Open();
                string themeFillColor = "RGB(121,165,255)";
                string themeFillColor2 = "RGB(255,255,255)";
                string themeTextColor = "RGB(0,0,0)"; //black (mso-theme-color:text-1
                string themeLineColor = "RGB(59,59,59)"; // gray (mso-theme-color: text-2 
                string themeConnectorColor = "RGB(59,59,59)"; //gray
                string themeShadowColor = "RGB(179,179,179)"; //gray
                string themeAccentColor = "RGB(0,61,185)"; // blue
                string themeAccentColor2 = "RGB(83,139,255)"; // blue
                string themeAccentColor3 = "RGB(210,225,255)"; // blue (mso-theme-color: accen3)
                string themeAccentColor4 = "RGB(150,150,150)"; // gray (mso-theme-color: accent1)
                string themeAccentColor5 = "RGB(128,128,128)"; // gray

                Shape shp = themeMaster.Shapes[1];

                SetUserCell(shp, "msvThemeFillColor", themeFillColor);
                SetUserCell(shp, "msvThemeFillColor2", themeFillColor2);
                SetUserCell(shp, "msvThemeTextColor", themeTextColor);
                SetUserCell(shp, "msvThemeLineColor", themeLineColor);
                SetUserCell(shp, "msvThemeConnectorColor", themeConnectorColor);
                SetUserCell(shp, "msvThemeShadowColor", themeShadowColor);
                SetUserCell(shp, "msvThemeAccentColor", themeAccentColor);
                SetUserCell(shp, "msvThemeAccentColor2", themeAccentColor2);
                SetUserCell(shp, "msvThemeAccentColor3", themeAccentColor3);
                SetUserCell(shp, "msvThemeAccentColor4", themeAccentColor4);
                SetUserCell(shp, "msvThemeAccentColor5", themeAccentColor5);
                themeMaster.Close();
            }
            catch (Exception e)
            {
                PMLogger.Instance.ErrorLog(e.Message);
            }

            return result;   
        }

        /// <summary>
        /// Creates the facelift effect theme for the itpVisio application
        /// </summary>
        /// <param name="targetDocument">the document in which the effect theme should be created</param>
        /// <returns>the created master, null if some exception was thrown</returns>
        public static Master CreateFaceliftEffectTheme(Document targetDocument)
        {
            // This is the only effect theme. It is created with visTypeThemeEffects and is looked
            // up by THEME_EFFECTS_FACELIFT.
            Master result = null;

            // check for existing master for theme
            foreach (Master themeMaster in targetDocument.Masters)
            {
                if (themeMaster.NameU == THEME_EFFECTS_FACELIFT)
                {
                    return themeMaster;
                }
            }

            try
            {
                // create the theme
                result = targetDocument.Masters.AddEx(VisMasterTypes.visTypeThemeEffects);
                result.NameU = THEME_EFFECTS_FACELIFT;
                result.Name = GetLocalizedStringByThemeConstant(THEME_EFFECTS_FACELIFT);

                // aka set theme values
                Master themeMaster = result.Open();
                // These values are also formulas. Percentages and units such as "pt" and "mm" are
                // part of the formula text.
                string themeFillTransparency = "0%";
                string themeFillPattern = "36";
                // The escaped quotes make Verdana a string literal inside the formula, and
                // FONTTOID turns that font name into a font ID.
                string themeLatinFont = "FONTTOID(\"Verdana\")"; 
                string themeLineTransparency = "0%";
                string themeLinePattern = "1";
                string themeLineWeight = "0.72 pt";
                string themeLineRounding = "1 mm";
                string themeShadowPattern = "0";
                Shape shp = themeMaster.Shapes[1];

                SetUserCell(shp, "msvThemeFillTransparency", themeFillTransparency);
                SetUserCell(shp, "msvThemeFillPattern", themeFillPattern);                
                SetUserCell(shp, "msvThemeLatinFont", themeLatinFont);
                SetUserCell(shp, "msvThemeLineTransparency", themeLineTransparency);
                SetUserCell(shp, "msvThemeLinePattern", themeLinePattern);
                SetUserCell(shp, "msvThemeLineWeight", themeLineWeight);
                SetUserCell(shp, "msvThemeLineRounding", themeLineRounding);
                SetUserCell(shp, "msvThemeShadowPattern", themeShadowPattern);
                themeMaster.Close();
            }
            catch (Exception e)
            {
                PMLogger.Instance.ErrorLog(e.Message);
            }

            return result;   
        }

        /// <summary>
        /// This method sets the user cell with the given formula and creates the cell and row if needed
        /// </summary>
        /// <param name="targetShape">the visio shape, on which the cell should be set</param>
        /// <param name="targetCellNameU">the name of the user cell name to be set</param>
        /// <param name="newFormulaU">the new formula to be set</param>
        private static void SetUserCell(Shape targetShape, string targetCellNameU, string newFormulaU)
        {
            try
            {
                // adjust the cellname
                string targetCellName = "User." + targetCellNameU;

                // see if shape has user section
                short sectionIndex = (short)VisSectionIndices.visSectionUser;
                // The User section is added only when it is missing. The index returned by
                // AddSection is used below to reach the new row.
                if (targetShape.get_SectionExists(sectionIndex, 0) == 0)
                {
                    sectionIndex = targetShape.AddSection(sectionIndex);
                }

                // cell must exist or we crash
                if (targetShape.get_CellExistsU(targetCellName, 0) == 0)
                {
                    // cell does not exist, so add row and set cell name
                    short rowIndex = targetShape.AddRow((short)VisSectionIndices.visSectionUser, (short)VisRowIndices.visRowLast, (short)VisRowTags.visTagDefault);
                    // The row name is given without the "User." prefix. After this the cell can be
                    // addressed as User.<name> in the next step.
                    targetShape.get_Section(sectionIndex).get_Row(rowIndex).NameU = targetCellNameU;
                }

                // set the cell's formula
                targetShape.get_CellsU(targetCellName).FormulaU = newFormulaU;
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, so the caller carries on with its next cell.
                // This cell keeps whatever formula it had before.
                PMLogger.Instance.ErrorLog(e.Message);
            }
        }

        #endregion methods
    }
}
