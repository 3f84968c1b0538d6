using System;
using System.Text;
using System.Xml;
using System.IO;
using System.Windows.Forms;


namespace AppMonitor {
    /// <summary>
    /// Esta Clase es estatica.
    /// </summary>
    public static class Configuration {
        private static XmlDocument Doc;
        private static FileInfo fi_XML;


        /// <summary>
        /// Primero carga el documento Doc si es que hasta ese
        /// momento no lo estaba. Despues regresa un apuntador a XmlElement,
        /// este apuntador apunta al Elemento Raiz.
        /// </summary>
        public static XmlNode RootNode {
            get {
                StringBuilder sb;
                String[] tmp;

                tmp = Application.ExecutablePath.Split(Path.DirectorySeparatorChar);
                String exe_fname = tmp[tmp.Length - 1];
                tmp = exe_fname.Split('.');

                if (Doc == null) {
                    #region especificar ruta del conf
                    String localappdata = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    sb = new StringBuilder(localappdata);
                    sb.Append(Path.DirectorySeparatorChar + "SelreTra");
                    DirectoryInfo di_confs = new DirectoryInfo(sb.ToString());
                    if (!di_confs.Exists)
                        di_confs.Create();
                    #endregion
                    Doc = new XmlDocument();
                    Doc.XmlResolver = null;
                    sb = new StringBuilder(di_confs.FullName);
                    sb.Append(Path.DirectorySeparatorChar);
                    sb.Append(tmp[0]);
                    sb.Append(".conf");
                    fi_XML = new FileInfo(sb.ToString());


                    if (fi_XML.Exists) { // ya existe
                        Doc.Load(fi_XML.FullName);
                    } else { // no existe
                        sb = new StringBuilder(Application.StartupPath);
                        sb.Append(Path.DirectorySeparatorChar);
                        sb.Append(tmp[0]);
                        sb.Append(".conf");
                        FileInfo fi_orig = new FileInfo(sb.ToString());
                        if (fi_orig.Exists) { // existe en la carpeta raiz
                            File.Copy(fi_orig.FullName, fi_XML.FullName, true);
                            Doc.Load(fi_XML.FullName);
                        } else { // no existe en la carpeta raiz
                            Doc.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\" ?><" + tmp[0] + "></" + tmp[0] + ">");
                            Doc.Save(fi_XML.FullName);
                            Doc = new XmlDocument();
                            Doc.XmlResolver = null;
                            Doc.Load(fi_XML.FullName);
                        }
                    }
                }
                return Doc[tmp[0]];
            }
        }

        /// <summary>
        /// graba la Referencia XmlDocument Doc en el archio especificado en la ruta
        /// </summary>
        public static void Save() {
            if (Doc != null) {
                Doc.Save(fi_XML.FullName);
            }
        }
    }
}
