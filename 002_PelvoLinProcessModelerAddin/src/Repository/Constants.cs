using System;
using System.Drawing.Printing;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Common;


namespace PelvoLin.ProcessModeler.Addin.Repository 
{
    /// <summary>
    /// Diverse Konstanten, welche nur im Zusammenhang mit Repository auftreten.
    /// </summary>
    public sealed class Constants 
    {
        #region fields
        /// <summary>
        /// Aktuelle Versionsnummer der ProcessModeler-Repository-Datenbank.
        /// Diese Versionsnummer muss vom verwendeten Programm 
        /// mindestens unterstützt werden
        /// </summary>
        public const string CURRENT_REPOSITORY_VERSION = "2.2.1103";
        /// <summary>
        /// The numeric parts must match CURRENT_REPOSITORY_VERSION read left to right: "2.2.1103"
        /// splits at the dots into major 2, minor 2 and build 1103. If you change the version,
        /// change the string and all three numbers together. Otherwise code that compares numbers
        /// and code that shows or compares the string will disagree about which repository version
        /// is current.
        /// </summary>
        public const int CURRENT_REPOSITORY_VERSION_MAJOR = 2;
        /// <summary>
        /// The minor part sits between the first and second dot of CURRENT_REPOSITORY_VERSION, the
        /// second 2 in "2.2.1103". Keep it equal to that segment.
        /// </summary>
        public const int CURRENT_REPOSITORY_VERSION_MINOR = 2;
        /// <summary>
        /// The build part follows the last dot of CURRENT_REPOSITORY_VERSION, 1103 in "2.2.1103".
        /// Keep it equal to that segment. As a separate int it compares as a number, so a build of
        /// 1103 ranks above 999 even though the string "999" sorts after "1103".
        /// </summary>
        public const int CURRENT_REPOSITORY_VERSION_BUILD = 1103;
        /// <summary>
        /// Insufficient number of licenses
        /// </summary>
        public const string REPOSITORY_ERROR_LICENSE_INVALID_COUNT = "repository.error.license.invalid.count";
        /// <summary>
        /// Invalid license key
        /// </summary>
        public const string REPOSITORY_ERROR_LICENSE_INVALID = "repository.error.license.invalid";
        /// <summary>
        /// License key expired
        /// </summary>
        public const string REPOSITORY_ERROR_LICENSE_EXPIRED = "repository.error.license.expired";
        /// <summary>
        /// License key does not fit to repository
        /// </summary>
        public const string REPOSITORY_ERROR_LICENSE_INVALID_DBHASH = "repository.error.license.invalid.dbhash";
        /// <summary>
        /// Maximum seats exceeded
        /// </summary>
        public const string REPOSITORY_ERROR_LICENSE_MAX_SEATS = "repository.error.license.max.seats";
        /// <summary>
        /// Repository not activated
        /// </summary>
        public const string REPOSITORY_ERROR_LICENSE_NOT_ACTIVATED = "repository.error.license.notactivated";
        /// <summary>
        /// Invalid RDBMS type.
        /// </summary>
        public const string REPOSITORY_ERROR_LICENSE_INVALID_RDBMS_TYPE = "repository.error.license.invalid.rdbms.type";
        /// <summary>
        /// Unlimited license editions needed to access database. 
        /// (This is the case if there is any duplicate "license key" entry.)
        /// </summary>
        public const string REPOSITORY_ERROR_LICENSE_INVALID_EDITION = "repository.error.license.invalid.edition";
        /// <summary>
        /// Additional message when license error occurs during save
        /// </summary>
        public const string REPOSITORY_ERROR_SAVE_ANYWAY = "repository.error.license.save.anyway";
        /// <summary>
        /// Title of error messages during repository license check
        /// </summary>
        public const string REPOSITORY_ERROR_DIALOG_TITLE = "repository.error.license.dialog.title";

        /// <summary>
        /// Name des Menüpunkts "Repository"
        /// </summary>
        public const string KEYS_PMR_MENUENTRY_REPOSITORY = "pmr.menuentry.repository";
        /// <summary>
        /// Name des Menüpunkts "Repository-Einstellungen"
        /// </summary>
        public const string KEYS_PMR_MENUENTRY_REPOSITORY_PREFERENCES = "pmr.menuentry.repository.preferences";
        /// <summary>
        /// Name des Menüpunkts "Repository-Explorer"
        /// </summary>
        public const string KEYS_PMR_MENUENTRY_REPOSITORY_EXPLORER = "pmr.menuentry.repository.explorer";
        /// <summary>
        /// Name des Menüpunkts "Neuer Repository-Explorer"
        /// </summary>
        public const string KEYS_PMR_MENUENTRY_REPOSITORY_NEW_EXPLORER = "pmr.menuentry.repository.newexplorer";
        /// <summary>
        /// Name des Menüpunkts "Hilfe"
        /// </summary>
        public const string KEYS_PMR_MENUENTRY_REPOSITORY_HELP = "pmr.menuentry.repository.help";
        /// <summary>
        /// Name des Menüpunkts "Datei" -> "Repository"
        /// </summary>
        public const string KEYS_PMR_MENUENTRY_REPOSITORY_FILE = "pmr.menuentry.file.repository";
        /// <summary>
        /// Name des Menüpunkts "Datei" -> "Repository" -> "Öffnen"
        /// </summary>
        public const string KEYS_PMR_MENUENTRY_REPOSITORY_FILE_OPEN = "pmr.menuentry.file.repository.open";
        /// <summary>
        /// Name des Menüpunkts "Datei" -> "Repository" -> "Speichern"
        /// </summary>
        public const string KEYS_PMR_MENUENTRY_REPOSITORY_FILE_SAVE = "pmr.menuentry.file.repository.save";
        /// <summary>
        /// Name des Menüpunkts "Datei" -> "Repository" -> "Transaktionsfortschritt"
        /// </summary>
        public const string KEYS_PMR_MENUENTRY_REPOSITORY_TRANSACTION_PROGRESS = "pmr.menuentry.file.repository.transactionprogress";
        /// <summary>
        /// Name des Menüpunkts "Datei" -> "Repository" -> "Eigenschaften"
        /// </summary>
        public const string KEYS_PMR_MENUENTRY_REPOSITORY_FILE_INFO = "pmr.menuentry.file.repository.info";
        /// <summary>
        /// Name des Menüpunkts "Datei" -> "Repository" -> "Referenzen"
        /// </summary>
        public const string KEYS_PMR_MENUENTRY_REPOSITORY_FILE_REFERENCES = "pmr.menuentry.file.repository.references";
        /// <summary>
        /// Name des Menüpunkts "Datei" -> "Repository" -> "Rückgängig"
        /// </summary>
        public const string KEYS_PMR_MENUENTRY_REPOSITORY_FILE_REVERT = "pmr.menuentry.file.repository.revert";
        /// <summary>
        /// Name des Menüpunkts "Datei" -> "Repository" -> "Freigeben"
        /// </summary>
        public const string KEYS_PMR_MENUENTRY_REPOSITORY_FILE_RELEASE = "pmr.menuentry.file.repository.release";
        /// <summary>
        /// Name des Menüpunkts "Datei" -> "Repository" -> "Löschen"
        /// </summary>
        public const string KEYS_PMR_MENUENTRY_REPOSITORY_FILE_DELETE = "pmr.menuentry.file.repository.delete";
        /// <summary>
        /// Name des Kontext-Menüpunkts "Alle aufklappen"
        /// </summary>
        public const string KEYS_PMR_CONTEXT_EXPAND = "pmr.contextmenu.expand";
        /// <summary>
        /// Name des Kontext-Menüpunkts "Alle zuklappen"
        /// </summary>
        public const string KEYS_PMR_CONTEXT_COLLAPSE = "pmr.contextmenu.collapse";
        /// <summary>
        /// Name des Kontext-Menüpunkts "Suchen"
        /// </summary>
        public const string KEYS_PMR_CONTEXT_SEARCH = "pmr.contextmenu.search";
        /// <summary>
        /// Name des Kontext-Menüpunkts "Neu"
        /// </summary>
        public const string KEYS_PMR_CONTEXT_NEW = "pmr.contextmenu.new";
        /// <summary>
        /// Name des Kontext-Menüpunkts "Neu" -> "Ordner"
        /// </summary>
        public const string KEYS_PMR_CONTEXT_NEW_FOLDER = "pmr.contextmenu.new.folder";
        /// <summary>
        /// Name des Kontext-Menüpunkts "Neu" -> "Prozess"
        /// </summary>
        public const string KEYS_PMR_CONTEXT_NEW_BPMN = "pmr.contextmenu.new.bpmn";
        /// <summary>
        /// Name des Kontext-Menüpunkts "Neu" -> "Paket"
        /// </summary>
        public const string KEYS_PMR_CONTEXT_NEW_PACKAGE = "pmr.contextmenu.new.package";
        /// <summary>
        /// Name des Kontext-Menüpunkts "Öffnen"
        /// </summary>
        public const string KEYS_PMR_CONTEXT_OPEN = "pmr.contextmenu.open";
        /// <summary>
        /// Name des Kontext-Menüpunkts "Neue Instanz"
        /// </summary>
        public const string KEYS_PMR_CONTEXT_NEWINSTANCE = "pmr.contextmenu.newinstance";
        /// <summary>
        /// Name des Kontext-Menüpunkts "Löschen"
        /// </summary>
        public const string KEYS_PMR_CONTEXT_DELETE = "pmr.contextmenu.delete";
        /// <summary>
        /// Name des Kontext-Menüpunkts "Löschen" -> "Version löschen"
        /// </summary>
        public const string KEYS_PMR_CONTEXT_DELETE_FROM = "pmr.contextmenu.delete.from";
        /// <summary>
        /// Name des Kontext-Menüpunkts "Löschen" -> "Alle Versionen löschen"
        /// </summary>
        public const string KEYS_PMR_CONTEXT_DELETE_ALL = "pmr.contextmenu.delete.all";        
        /// <summary>
        /// Name des Kontext-Menüpunkts "Rückgängig"
        /// </summary>
        public const string KEYS_PMR_CONTEXT_REVERT = "pmr.contextmenu.revert";
        /// <summary>
        /// Name des Kontext-Menüpunkts "Aktualisieren"
        /// </summary>
        public const string KEYS_PMR_CONTEXT_REFRESH = "pmr.contextmenu.refresh";
        /// <summary>
        /// Name des Kontext-Menüpunkts "Historie"
        /// </summary>
        public const string KEYS_PMR_CONTEXT_HISTORY = "pmr.contextmenu.history";
        /// <summary>
        /// Name des Kontext-Menüpunkts "Eigenschaften"
        /// </summary>
        public const string KEYS_PMR_CONTEXT_PROPERTIES = "pmr.contextmenu.properties";
        /// <summary>
        /// Name des Kontext-Menüpunkts "Ausschneiden"
        /// </summary>
        public const string KEYS_PMR_CONTEXT_CUT = "pmr.contextmenu.cut";
        /// <summary>
        /// Name des Kontext-Menüpunkts "Kopie"
        /// </summary>
        public const string KEYS_PMR_CONTEXT_COPY = "pmr.contextmenu.copy";
        /// <summary>
        /// Name des Kontext-Menüpunkts "Kopiere ins Dateisystem"
        /// </summary>
        public const string KEYS_PMR_CONTEXT_COPY_TO_FILESYSTEM = "pmr.contextmenu.copy.to.filesystem";
        /// <summary>
        /// Name des Kontext-Menüpunkts "Einfügen"
        /// </summary>
        public const string KEYS_PMR_CONTEXT_PASTE = "pmr.contextmenu.paste";
        /// <summary>
        /// Name des Kontext-Menüpunkts "Eindeutige Kopie Einfügen"
        /// </summary>
        public const string KEYS_PMR_CONTEXT_PASTE_UNIQUE_COPY = "pmr.contextmenu.paste.unique.copy";
        /// <summary>
        /// Name des Kontext-Menüpunkts "Exportieren"
        /// </summary>
        public const string KEYS_PMR_CONTEXT_EXPORT = "pmr.contextmenu.export";
        /// <summary>
        /// Name des Kontext-Menüpunkts "Import"
        /// </summary>
        public const string KEYS_PMR_CONTEXT_IMPORT = "pmr.contextmenu.import";
        /// <summary>
        /// Name des Kontext-Menüpunkts "Hizufügen"
        /// </summary>
        public const string KEYS_PMR_CONTEXT_ADD = "pmr.contextmenu.add";
        /// <summary>
        /// Name des Kontext-Menüpunkts "Entfernen"
        /// </summary>
        public const string KEYS_PMR_CONTEXT_REMOVE = "pmr.contextmenu.remove";
        /// <summary>
        /// Name des Kontext-Menüpunkts "Rivision öffnen"
        /// </summary>
        public const string KEYS_PMR_CONTEXT_OPEN_REVISION = "pmr.contextmenu.open.revision";
        /// <summary>
        /// Name des Kontext-Menüpunkts "Rivision schließen"
        /// </summary>
        public const string KEYS_PMR_CONTEXT_CLOSE_REVISION = "pmr.contextmenu.close.revision";
        /// <summary>
        /// Name des Kontext-Menüpunkts "Rivision ansehen"
        /// </summary>
        public const string KEYS_PMR_CONTEXT_CHOOSE_REVISION = "pmr.contextmenu.choose.revision";
        /// <summary>
        /// Name des Kontext-Menüpunkts "Aktuelle Version benutzen"
        /// </summary>
        public const string KEYS_PMR_CONTEXT_USE_HEAD_REVISION = "pmr.contextmenu.use.headrevision";
        /// <summary>
        /// Name des Kontext-Menüpunkts "Benutzen als aktuelle Version"
        /// </summary>
        public const string KEYS_PMR_CONTEXT_USE_AS_HEAD_REVISION = "pmr.contextmenu.useas.headrevision";
        /// <summary>
        /// Name des Kontext-Menüpunkts "Neuer Zweig"
        /// </summary>
        public const string KEYS_PMR_CONTEXT_NEW_BRANCH = "pmr.contextmenu.new.branch";
        /// <summary>
        /// Name des Kontext-Menüpunkts "Eindeutige Kopie erzeugen"
        /// </summary>
        public const string KEYS_PMR_CONTEXT_CREATE_UNIQUE_COPY = "pmr.contextmenu.create.unique.copy";
        /// <summary>
        /// Name des Kontext-Menüpunkts "Referenzierende Objekte suchen"
        /// </summary>
        public const string KEYS_PMR_CONTEXT_REFERENCING = "pmr.contextmenu.referencing";
        /// <summary>
        /// Name des Kontext-Menüpunkts "Referenzen suchen"
        /// </summary>
        public const string KEYS_PMR_CONTEXT_REFERENCES = "pmr.contextmenu.references";
        /// <summary>
        /// Name des Kontext-Menüpunkts "Auf aktuelle Version anheben"
        /// </summary>
        public const string KEYS_PMR_CONTEXT_UPDATE_TO_HEAD_REVISIONS ="pmr.contextmenu.update.to.head.revisions";
        /// <summary>
        /// Name des Kontext-Menu-Punkts "Hierarchie"
        /// </summary>
        public const string KEYS_PMR_CONTEXT_HIERARCHY = "pmr.contextmenu.hierarchy";
        /// <summary>
        /// Name des PMR
        /// </summary>
        public const string KEYS_PMR_REPOSITORY = "pmr.repository";
        /// <summary>
        /// Nachricht zum Überschreiben von ungespeicherten Änderungen
        /// </summary>
        public const string KEYS_PMR_CONFIRM_REVERT_DOCUMENT = "pmr.confirm.revertDocument";
        /// <summary>
        /// Löschendes Ordners und aller enthaltenen Dokumente bestätigen
        /// </summary>
        public const string KEYS_PMR_CONFIRM_DELETE_FOLDER = "pmr.confirm.deleteFolder";
        /// <summary>
        /// Überschreiben der Datei beim Import bestätigen
        /// </summary>
        public const string KEYS_PMR_CONFIRM_IMPORT_FILE_OVERWRITE = "pmr.confirm.import.file.overwrite";
        /// <summary>
        /// Import-Abbrechen bestätigen
        /// </summary>
        public const string KEYS_PMR_CONFIRM_IMPORT_CANCEL = "pmr.confirm.import.cancel";
        /// <summary>
        /// Erneute Verwendung rekursiver Repository-Gruppen bestätigen
        /// </summary>
        public const string KEYS_PMR_CONFIRM_RECURSIVE_GROUPS = "pmr.confirm.recursive.groups";
        /// <summary>
        /// Frage: Wollen Sie eine andere Revision als die aktuelle Version öffnen?
        /// </summary>
        public const string KEYS_PMR_CONFIRM_BAKCSYNC_OPEN_REVISION = "pmr.confirm.import.open.revision";
        /// <summary>
        /// Localized text is looked up by the string value, not by the constant's name. Renaming
        /// the constant leaves the resources intact. Changing the value
        /// "pmr.confirm.import.history.revision" breaks the lookup unless every resource file gets
        /// a matching entry.
        /// </summary>
        public const string KEYS_PMR_CONFIRM_BAKCSYNC_HISTORY_REVSION = "pmr.confirm.import.history.revision";
        /// <summary>
        /// This confirmation text is looked up by the value "pmr.confirm.export.open.revision".
        /// Keep it identical to the key in every resource file. A const value is compiled into
        /// callers, so rebuild them after changing it.
        /// </summary>
        public const string KEYS_PMR_CONFIRM_EXPORT_OPEN_REVISION = "pmr.confirm.export.open.revision";
        /// <summary>
        /// This confirmation is looked up by the value "pmr.confirm.overwrite.head.revision". It
        /// must have a matching entry in every resource file used for localized texts. A changed
        /// value reaches other assemblies only after they are rebuilt.
        /// </summary>
        public const string KEYS_PMR_CONFIRM_OVERWRITE_HEAD_REVISION = "pmr.confirm.overwrite.head.revision";
        /// <summary>
        /// Import vom Benutzer abgebrochen
        /// </summary>
        public const string KEYS_PMR_IMPORT_FILE_CANCELEDBYUSER = "pmr.import.file.canceledbyuser";
        /// <summary>
        /// Datei wurde Erfolgreich importiert
        /// </summary>
        public const string KEYS_PMR_IMPORT_FILE_SUCCESSFUL = "pmr.import.file.successful";
        /// <summary>
        /// Import wurde Erfolgreich abgeschlossen
        /// </summary>
        public const string KEYS_PMR_IMPORT_SUCCESSFUL="pmr.import.successful";
        /// <summary>
        /// Es wurden einige oder alle Dateien nicht importiert
        /// </summary>
        public const string KEYS_PMR_IMPORT_FAILED_ALL = "pmr.import.failed.all";
        /// <summary>
        /// Es wurden nicht alle Dateien importiert
        /// </summary>
        public const string KEYS_PMR_IMPORT_FAILED_PART = "pmr.import.failed.part";
        /// <summary>
        /// Import vom Benutzer abgebrochen
        /// </summary>
        public const string KEYS_PMR_IMPORT_FAILED_CANCELEDBYUSER = "pmr.import.failed.canceledbyuser";

        /// <summary>
        /// Fehlermeldung nicht verbunden
        /// </summary>
        public const string KEYS_PMR_ERROR_SERVER_NOT_AVAILABLE = "pmr.error.serverNotAvailable";
        /// <summary>
        /// Dateifehler
        /// </summary>
        public const string KEYS_PMR_ERROR_FILE_ERROR = "pmr.error.fileError";
        /// <summary>
        /// Fehlermeldung Ordner nicht gefunden
        /// </summary>
        public const string KEYS_PMR_ERROR_FOLDER_NOT_FOUND = "pmr.error.folderNotFound";
        /// <summary>
        /// Fehlermeldung Zugriff auf Ordner versperrt
        /// </summary>
        public const string KEYS_PMR_ERROR_FOLDER_ACCESS_DENIED = "pmr.error.folder.access.denied";
        /// <summary>
        /// Der Benutzer besitzt die angegebenen Rechte beim diesem Dokument nicht.
        /// </summary>
        public const string KEYS_PMR_ERROR_DOCUMENT_ACCESS_DENIED = "pmr.error.document.access.denied";
        /// <summary>
        /// Keine Rechte
        /// </summary>
        public const string KEYS_PMR_ERROR_NO_PERMISSION = "pmr.error.no.permission";
        /// <summary>
        /// Rechte Lesen
        /// </summary>
        public const string KEYS_PMR_ERROR_PERMISSION_READ = "pmr.error.permission.read";
        /// <summary>
        /// Rechte Schreiben
        /// </summary>
        public const string KEYS_PMR_ERROR_PERMISSION_WRITE = "pmr.error.permission.write";
        /// <summary>
        /// Rechte Löschen
        /// </summary>
        public const string KEYS_PMR_ERROR_PERMISSION_DELETE = "pmr.error.permission.delete";
        /// <summary>
        /// Ordner enthölt schon ein Dokument mit diesen Namen 
        /// </summary>
        public const string KEYS_PMR_ERROR_FOLDER_ALREADY_CONTAINS_DOC = "pmr.error.folder.allready.contains.doc";
        /// <summary>
        /// Bei der Sucher wurde nichts gefunden.
        /// </summary>
        public const string KEYS_PMR_ERROR_NO_SEARCH_RESULTS = "pmr.error.noSearchResults";
        /// <summary>
        /// Bei der Sucher wurden zu viele Ergebnisse gefunden.
        /// </summary>
        public const string KEYS_PMR_ERROR_MAXIMUM_SEARCH_RESULTS = "pmr.error.maximumSearchResults";     
        /// <summary>
        /// Ordner mit den selben Namen exestiert schon 
        /// </summary>
        public const string KEYS_PMR_ERROR_FOLDER_DUPLCATE_NAME = "pmr.error.folder.duplicate.name";
        /// <summary>
        /// Datei wurde nicht importiert, da sie schon vorhanden und gesperrt ist
        /// </summary>
        public const string KEYS_PMR_ERROR_IMPORT_FILE_LOCKED = "pmr.error.import.file.locked";
        /// <summary>
        /// Fehlermeldung Import gescheitert
        /// </summary>
        public const string KEYS_PMR_ERROR_IMPORT_FAILED = "pmr.error.import.failed";
        /// <summary>
        /// Der Speichervorgang verlief ursprünglich erfolgreich wurde aber letztendlich von einem Benutzer annulliert.
        /// </summary>
        public const string KEYS_PMR_ERROR_SAVE_CANCELED = "pmr.error.save.canceled";
        /// <summary>
        /// Das Öffnen des Dokuments wurde abgebrochen
        /// </summary>
        public const string KEYS_PMR_ERROR_DOCUMENT_UNABLETOOPEN = "pmr.error.document.unabletoopen";
        /// <summary>
        /// Das Dokument kann nicht geöffnet werden, weil es bereits von einem anderen Benutzer gesperrt ist.
        /// </summary>
        public const string KEYS_PMR_ERROR_DOCUMENT_LOCKED = "pmr.error.document.locked";
        /// <summary>
        /// Versucht ein Speicherung obwohl das Repository die Speicherung ohne Sperrung als verboten markiert hat
        /// </summary>
        public const string KEYS_PMR_ERROR_DOCUMENT_SAVEDISABLED = "pmr.error.document.savedisabled";
        /// <summary>
        /// Versucht den Referenzen eines Paket setzten es konnten allerdings keine Prozesse in diesem Paket gefunden werden
        /// </summary>
        public const string KEYS_PMR_ERROR_PACKAGE_PROCESS_NOT_FOUNG = "pmr.error.package.process.not.found";
        /// <summary>
        /// Es gibt keine Aktuelle Version dieses Dokuments
        /// </summary>
        public const string KEYS_PMR_ERROR_NO_HEAD_REVISION = "pmr.error.no.head.revision";
        /// <summary>
        /// Es kann kein Export gemacht werden, weil es bereits ein Dokument mit einem exportierten WSDL-Prefix gibt
        /// </summary>
        public const string KEYS_PMR_ERROR_DUPLICATE_WSDL_PREFIX = "pmr.error.export.duplicate.wsdl.prefix";
        /// <summary>
        /// Dokument nicht mehr im Repository enthalten.
        /// </summary>
        public const string KEYS_PMR_ERROR_DOCUMENT_LOST = "pmr.error.document.lost";
        /// <summary>
        /// Der Export wurde Abgebrochen
        /// </summary>
        public const string KEYS_PMR_ERROR_EXPORT_CANCELED="pmr.error.export.canceled";
        /// <summary>
        /// Referenz konnt nicht gefunden werden
        /// </summary>
        public const string KEYS_PMR_ERROR_REFERENCE_NOT_FOUND = "pmr.error.reference.not.found";
        /// <summary>
        /// Referenz fehlt
        /// </summary>
        public const string KEYS_PMR_ERROR_REFERENCE_MISSING = "pmr.error.reference.missing";
        /// <summary>
        /// Zyklische Referenz wurde gefunden
        /// </summary>
        public const string KEYS_PMR_ERROR_CYCLIC_REFERENCE = "pmr.error.cyclic.reference";
        /// <summary>
        /// Ein Dokument ist in einer Transaktion enthalten und kann daher nicht gelöscht werden
        /// </summary>
        public const string KEYS_PMR_ERROR_IS_IN_TRANSACTION = "pmr.error.is.in.transaction";
        /// <summary>
        /// Dieses Dokument gehört nicht zum Repository. Soll es jetzt hin gespeichert werden?
        /// </summary>
        public const string KEYS_PMR_QUESTION_SAVETOREPOSITORY = "pmr.question.savetorepository";
        /// <summary>
        /// Nicht im Repository enthalten: Dokument jetzt darin speichern?
        /// </summary>
        public const string KEYS_PMR_QUESTION_SAVETOREPOSITORYNEW = "pmr.question.savetorepositorynew";
        /// <summary>
        /// Verbinden ansagen bzw. abbrechen
        /// </summary>
        public const string KEYS_PMR_QUESTION_CONNECT = "pmr.question.connect";
        /// <summary>
        /// Datei wurde freigegeben. Sperre aufheben?
        /// </summary>
        public const string KEYS_PMR_QUESTION_EXPORT_UNLOCK = "pmr.question.export.unlock";
        /// <summary>
        /// Hinweis: Dokument ist schon offen
        /// </summary>
        public const string KEYS_PMR_INFO_DOCUMENT_ALREADYOPEN = "pmr.info.document.alreadyopen";
        /// <summary>
        /// Hinweis: Aktuellen Zweig enthaltende Dokumente einchecken, damit ein neuer Zweig angelegt wird.
        /// </summary>
        public const string KEYS_PMR_WARNING_SAVE_NEWBRANCHES = "pmr.warning.save.newbranches";
        /// <summary>
        /// Hinweis: Um die Sperre aufzuheben, muss die Datei expoertiert werden....
        /// </summary>
        public const string KEYS_PMR_WARNING_EXPORT_LOCK = "pmr.warning.export.lock";
        /// <summary>
        /// Titelzeilen-Dokumentanzeigen
        /// </summary>
        public const string KEYS_PMR_INFOLIST_REF_DOCUMENTS_LABELTOP = "pmr.infolist.ref.documents.labelTop";
        /// <summary>
        /// Fusszeilen-Dokunentanzeige
        /// </summary>
        public const string KEYS_PMR_INFOLIST_REF_DOCUMENTS_LABELBOTTOM = "pmr.infolist.ref.documents.labeBottom";
        /// <summary>
        /// Titelzeile-Dokument-Lösch-Anzeige
        /// </summary>
        public const string KEYS_PMR_INFOLIST_DELETE_DOCUMENTS_LABELTOP = "pmr.infolist.delete.documents.labelTop";
        /// <summary>
        /// Fusszeilen-Dokumentlöschanzeige 
        /// </summary>
        public const string KEYS_PMR_INFOLIST_DELETE_DOCUMENTS_LABELBOTTOM = "pmr.infolist.delete.documents.labeBottom";

        
        /// <summary>
        /// Text im Infodialog
        /// </summary>
        public const string KEYS_PMR_ABOUT_INFO = "pmr.about.info";
        /// <summary>
        /// Text der sagt, wie lang eine Lizenz gültig ist
        /// </summary>
        public const string KEYS_PMR_ABOUT_EXPIRES_TEXT = "pmr.about.expires";
        /// <summary>
        /// Text wie viele Benutzer die Lizenz besitzt
        /// 1 oder n, dabei wird n dynamisch an den String dazu gesetzt
        /// </summary>
        public const string KEYS_PMR_ABOUT_SEATS_TEXT = "pmr.about.seats";
        /// <summary>
        /// Hinweis: unbegrenzte Anzahl von Benutzern
        /// </summary>
        public const string KEYS_PMR_ABOUT_UNLIMITED_SEATS_TEXT = "pmr.about.unlimited.seats";
        /// <summary>
        /// Sagt die Datenbank kann auch für andere Datenbanken verwendet werden
        /// </summary>
        public const string KEYS_PMR_ABOUT_ALL_RDBMS_TEXT = "pmr.about.all.rdbms";
        /// <summary>
        /// Hinweis auf wie viele Dokumente verwendet werden können 1 oder n
        /// 1 für Standart und n fuür PRO oder Unlimited, dabei wird n automatisch gesetzt
        /// </summary>
        public const string KEYS_PMR_ABOUT_DOCS_TEXT = "pmr.about.docs";
                /// <summary>
        /// Hinweis: unbegrenzte Anzahl von Dokumenten
        /// </summary>
        public const string KEYS_PMR_ABOUT_UNLIMITED_DOCS_TEXT = "pmr.about.unlimited.docs";
        /// <summary>
        /// Kopie von Name
        /// </summary>
        public const string KEYS_PMR_COPY_OF = "pmr.copy.of";
        /// <summary>
        /// Default Namen des Ordners in welchen ein Export erfolgt
        /// </summary>
        public const string KEYS_PMR_PACKAGE_DEFAULT_NAME = "pmr.package.default.name";
        
       /// <summary>
        /// Import...Import
        /// </summary>
        public const string KEYS_PMR_IMPORT = "pmr.import";
        /// <summary>
        /// Importieren... Progressdialog Überschrift
        /// </summary>
        public const string KEYS_PMR_IMPORTING = "pmr.importing";
        /// <summary>
        /// Abbrechen... auch Progress Dialog
        /// </summary>
        public const string KEYS_PMR_IMPORT_CANCEL = "pmr.import.cancel";
        
        /// <summary>
        /// Löschen .. eines Dokumentes oder Ordners
        /// </summary>
        public const string KEYS_PMR_DELETE = "pmr.delete";
        /// <summary>
        /// LÖschend.... eines Dokumentes oder Ordners
        /// </summary>
        public const string KEYS_PMR_DELETING = "pmr.deleting";
        /// <summary>
        /// dokument auf Referenzen (Uname auch upadate)
        /// </summary>
        public const string KEYS_PMR_DELETE_CHECK = "pmr.delete.check";
        /// <summary>
        /// Dokument auf Referenzen .. Suchdialog
        /// </summary>
        public const string KEYS_PMR_REFERENCE_CHECK = "pmr.checking.for.references";
        /// <summary>
        ///references updaten (for Progess dialog)
        /// </summary>
        public const string KEYS_PMR_UPDATE_REFERENCES = "pmr.update.references";
        /// <summary>
        ///Document() checkt nach referenzen 
        /// (for Progess dialog)
        /// </summary>
        public const string KEYS_PMR_UPDATE_DOCUMENT_REFERENCES = "pmr.update.document.references";
        /// <summary>
        /// Eindeuitge Kopie
        /// </summary>
        public const string KEYS_PMR_UNIQUECOPY = "pmr.uniquecopy";
        /// <summary>
        /// eindeutige Kopie erzeugen
        /// </summary>
        public const string KEYS_PMR_CREATEUNIQUECOPY = "pmr.createuniquecopy";
       /// <summary>
        /// Versionsfehler
        /// </summary>
        public const string KEYS_PMR_VERSION_ERROR_TITLE = "pmr.version.error.title"; 
        /// <summary>
        /// Versionsfehler Repository unbekannt
        /// </summary>
        public const string KEYS_PMR_VERSION_UNKNOWN = "pmr.version.unknown"; 
        /// <summary>
        /// Repostory hat neuere Version als verwendete PM-Version
        /// </summary>
        public const string KEYS_PMR_VERSION_NEWER = "pmr.version.newer";  
        /// <summary>
        /// Reporsitory hat ältere Version als verwende PM-Verison
        /// </summary>
        public const string KEYS_PMR_VERSION_OLDER= "pmr.version.older"; 
        /// <summary>
        ///Der Benutzer ist im Repository nicht bekannt
        /// </summary>
        public const string KEYS_PMR_USER_UNKNOWN = "pmr.user.unknown"; 
        /// <summary>
        /// Ungültiger Benutzername oder Passwort
        /// </summary>
        public const string KEYS_PMR_INVALID_USER_PASSWORD = "pmr.invalid.user.password"; 
        /// <summary>
        /// Der Benutzer besitzt keine Admin Rechte
        /// </summary>
        public const string KEYS_PMR_NO_ADMIN_RIGHTS = "pmr.no.admin.rights";
        /// <summary>
        /// Connection state: connected to repository
        /// </summary>
        public const string KEYS_PMR_CONNECTION_STATE_CONNECTED = "pmr.connection.state.connected";
        /// <summary>
        /// Connection state: offline
        /// </summary>
        public const string KEYS_PMR_CONNECTION_STATE_OFFLINE = "pmr.connection.state.offline";
        /// <summary>
        /// Connection state: not licensed
        /// </summary>
        public const string KEYS_PMR_CONNECTION_STATE_UNLICENSED = "pmr.connection.state.unlicensed";
        /// <summary>
        /// Connection state: error
        /// </summary>
        public const string KEYS_PMR_CONNECTION_STATE_ERROR = "pmr.connection.state.error";
        /// <summary>
        /// Connection state: none
        /// </summary>
        public const string KEYS_PMR_CONNECTION_STATE_NONE = "pmr.connection.state.none";
        /// <summary>
        /// PMR Hilfedatei
        /// </summary>
        public const string KEYS_PMR_REPOSITORY_ADMINISTARTION_HELP = "pmr.repository.administration.help";
        /// <summary>
        /// Speichern der Transaktionen
        /// </summary>
        public const string KEYS_PMR_TRANSACTIONS_SAVE = "pmr.transactions.save";
        /// <summary>
        /// Informationen das der Transaktionsbouton läuft
        /// </summary>
        public const string KEYS_PMR_INFORMATION_TRANSACTIONS_RUNNING = "pmr.information.transactions.running";
        /// <summary>
        /// Bezeichnung des Progress Fensters 
        /// </summary>
        public const string KEYS_PMR_EXPORT_PROGRESS_FORM_CAPTION = "pmr.export.progress.form.caption";
        /// <summary>
        /// Label des Progress Fensters in dem die aufgetretenen Fehler stehen
        /// </summary>
        public const string KEYS_PMR_EXPORT_PROGRESS_FORM_LABEL_CURRENTJOBS = "pmr.export.progress.form.label.currentjob";
        /// <summary>
        /// Label mit den Statistiken des Fortschritts
        /// </summary>
        public const string KEYS_PMR_EXPORT_PROGRESS_FORM_LABEL_STATISTIC1 = "pmr.export.progress.form.label.statistic1";
        /// <summary>
        /// Label mit den Statisiken 2 des Fortschritts
        /// </summary>
        public const string KEYS_PMR_EXPORT_PROGRESS_FORM_LABEL_STATISTIC2 = "pmr.export.progress.form.label.statistic2";

        // ProcessModeler only        
        /// <summary>
        /// MS-Word
        /// </summary>
        public const string DOCUMENT_TYPE_WORD_EXTENSION = ".doc";
        /// <summary>
        /// MS-Word-Template
        /// </summary>
        public const string DOCUMENT_TYPE_WORD_TEMPLATE_EXTENSION = ".dot";
        /// <summary>
        /// MS-Excel
        /// </summary>
        public const string DOCUMENT_TYPE_EXCEL_EXTENSION = ".xls";
        /// <summary>
        /// MS-Visio
        /// </summary>
        public const string DOCUMENT_TYPE_VISIO_EXTENSION = ".vsd";
        /// <summary>
        /// Visio XML
        /// </summary>
        public const string DOCUMENT_TYPE_VISIO_XML_EXTENSION = ".vdx";
        /// <summary>
        /// MS-Visio-Template
        /// </summary>
        public const string DOCUMENT_TYPE_VISIO_TEMPLATE_EXTENSION = ".vst";
        /// <summary>
        /// Visio XML Template
        /// </summary>
        public const string DOCUMENT_TYPE_VISIO_XML_TEMPLATE_EXTENSION = ".vtx";
        /// <summary>
        /// MS-Excel-Template
        /// </summary>
        public const string DOCUMENT_TYPE_EXCEL_TEMPLATE_EXTENSION = ".xlt";
        /// <summary>
        /// MS-PowerPoint
        /// </summary>
        public const string DOCUMENT_TYPE_POWERPOINT_EXTENSION = ".ppt";
        /// <summary>
        /// MS-PowerPoint-Template
        /// </summary>
        public const string DOCUMENT_TYPE_POWERPOINT_TEMPLATE_EXTENSION = ".pot";

        #region MS Office 2007

        /// <summary>
        /// MS-Word 2007
        /// </summary>
        public const string DOCUMENT_TYPE_WORD2007_EXTENSION = ".docx";
        /// <summary>
        /// MS-Word 2007 Template
        /// </summary>
        public const string DOCUMENT_TYPE_WORD2007_TEMPLATE_EXTENSION = ".dotx";
        /// <summary>
        /// MS-Excel 2007
        /// </summary>
        public const string DOCUMENT_TYPE_EXCEL2007_EXTENSION = ".xlsx";
        /// <summary>
        /// MS-Excel 2007 Template
        /// </summary>
        public const string DOCUMENT_TYPE_EXCEL2007_TEMPLATE_EXTENSION = ".xltx";
        /// <summary>
        /// MS-PowerPoint 2007
        /// </summary>
        public const string DOCUMENT_TYPE_POWERPOINT2007_EXTENSION = ".pptx";
        /// <summary>
        /// MS-PowerPoint 2007 Template
        /// </summary>
        public const string DOCUMENT_TYPE_POWERPOINT2007_TEMPLATE_EXTENSION = ".potx";

        #endregion

        /// <summary>
        /// Trennzeichen für mehrfache Referenzen in BPROCESS
        /// </summary>
        public const char REPOSITORY_REFERENCE_SEPARATOR = ';';

        #endregion

    }
}
