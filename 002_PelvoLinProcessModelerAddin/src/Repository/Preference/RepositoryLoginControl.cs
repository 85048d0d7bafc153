/*
 * A user control for editing the repository login password and the prompt-for-password option.
 * Init loads a stored hash and shows a fixed mask in place of the real password. The text box
 * events track whether the user has typed a new password. PasswordHash returns either the stored
 * hash or a hash of the typed text. Save writes that value and the prompt flag to the active
 * connection config in the registry, and ValidPasswordEntered compares it with the current user's
 * hash.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Addin.Repository.Code;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Addin.Repository.License;

namespace PelvoLin.ProcessModeler.Addin.Repository.Preference
{
  public partial class RepositoryLoginControl : UserControl, ILocalizableForm
  {
    //*************************************
    //Constructors / Destructors

    public RepositoryLoginControl()
    {
      //This call is required by the Windows Form Designer.
      InitializeComponent();

      //Localize
      FormHelper.Instance.LocalizeResources(this, Assembly.GetExecutingAssembly());

      //Show current username
      groupBoxLogin.Text = groupBoxLogin.Text.Replace("{0}", License.License.Username);
    }

    #region ILocalizableForm Members

    public string ResourceManagerBaseName
    {
      get { return @"PelvoLin.ProcessModeler.Addin.Repository.Preference.Resources.RepositoryLoginControl"; }
    }

    #endregion

    public IContainer Components
    {
      get
      {
        return components;
      }
    }

    //*************************************
    //Fields
    //Booleans
    bool passwordChanged = false;
    bool standalone = false;

    //Strings
    string passwordHash = String.Empty;

    //Object
    const string passwordAvailable = "**********";

    #region Init

    public void Init(string passwordHash, bool promptForPassword)
    {
      checkBoxPromptForPassword.Checked = promptForPassword;
      // The handler is called directly so the text box's enabled state is set even when assigning
      // Checked left the value unchanged and raised no event.
      checkBoxPromptForPassword_CheckedChanged(null, null);

      textBoxPassword.Text = (passwordHash.Length > 0) ? passwordAvailable : String.Empty;
      this.passwordHash = passwordHash;
      // Setting Text above raises TextChanged, which sets passwordChanged, so the flag is reset
      // here to leave an untouched box reporting the stored hash.
      this.passwordChanged = false;

    }

    public void Init(string passwordHash, bool promptForPassword, bool showedInDialog)
    {
      Init(passwordHash, promptForPassword);
      // This runs after the two-argument Init, so the prompt handler called there still used the
      // earlier standalone value.
      textBoxPassword.Enabled = showedInDialog;
      standalone = showedInDialog;
    }

    #endregion

    #region Save

    public void Save()
    {
      ConnectionConfigurations connectionConfigurations = new ConnectionConfigurations();
      ConnectionConfig connectionConfig = connectionConfigurations.GetActiveConnectionConfig();
      // PasswordHash is read here, so a typed password is hashed only when saving.
      connectionConfig.PmUserPassword = PasswordHash;
      connectionConfig.PromptForPmUserPassword = PromptForPassword;
      connectionConfigurations.StoreToRegistry();
    }

    #endregion

    #region PasswordHash

    public string PasswordHash
    {
      get
      {
        // For example, after Init with hash H and no edit this returns H, and after the user types
        // abc it returns the hash of abc.
        if (!passwordChanged)
        {
          return passwordHash;
        }
        else
        {
          return UserData.PasswordHashFromPassword(textBoxPassword.Text);
        }
      }
    }

    #endregion

    #region PromptForPassword

    public bool PromptForPassword
    {
      get
      {
        return checkBoxPromptForPassword.Checked;
      }
    }

    #endregion

    #region ValidPasswordEntered

    public bool ValidPasswordEntered()
    {
      //If there's no found user we are using db objects only and thus don't need a password
      UserData currentUserData = new User().GetCurrentUserData();
      if (currentUserData == null)
      {
        return true;
      }

      return (currentUserData.PasswordHash == this.PasswordHash);
    }

    #endregion

    #region Eventhandler

    private void textBoxPassword_TextChanged(object sender, EventArgs e)
    {
      passwordChanged = true;

    }

    private void textBoxPassword_Enter(object sender, EventArgs e)
    {
      if (!passwordChanged)
      {
        textBoxPassword.Text = String.Empty;
        // Clearing the mask raises TextChanged, so the flag is reset to keep the box counted as
        // unedited.
        passwordChanged = false;
      }

    }

    private void textBoxPassword_Leave(object sender, EventArgs e)
    {
      if (!passwordChanged)
      {
        // The mask is restored when the user leaves the box without typing, and the flag is reset
        // for the same reason as on Enter.
        textBoxPassword.Text = passwordAvailable;
        passwordChanged = false;
      }

    }

    private void checkBoxPromptForPassword_CheckedChanged(object sender, EventArgs e)
    {
      // In standalone mode the three-argument Init fixes the box's enabled state, and the checkbox
      // leaves it alone.
      if (!standalone)
      {
        textBoxPassword.Enabled = !checkBoxPromptForPassword.Checked;
        if (!checkBoxPromptForPassword.Checked)
        {
          // Clearing Text raises TextChanged, so after unchecking, PasswordHash becomes the hash
          // of an empty string unless the user types a new password.
          textBoxPassword.Text = String.Empty;
        }
      }
    }


    #endregion

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

  } //RepositoryLoginControl
} //PelvoLin.ProcessModeler.Addin.Repository.Preference
