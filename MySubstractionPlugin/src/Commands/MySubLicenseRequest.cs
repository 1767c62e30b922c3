/*
 * Rhino command that builds a licence request from a text template stored beside the plugin
 * assembly and shows it in a read-only Windows Forms dialog with a copy button.
 * GenerateLicenseRequestTemplate reads EmailTemplate/LicenseRequestTemplate.txt and fills its
 * placeholders with the machine name, user domain, a MAC address, the current date and a local
 * IPv4 address. If the template cannot be read, the dialog opens empty. The command returns
 * Success whenever it finishes.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Forms;
using Rhino;
using Rhino.Commands;
using MySubstractionPlugin.Helpers;

namespace MySubstractionPlugin.Commands
{
    public class MySubLicenseRequest : Command
    {
        public MySubLicenseRequest()
        {
            Instance = this;
        }

        public static MySubLicenseRequest Instance { get; private set; }

        /// <summary>
        /// The name typed in Rhino is spelled "Licence" while the class name uses "License".
        /// </summary>
        public override string EnglishName => "MySubLicenceRequest";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            string licenseRequestTemplate = GenerateLicenseRequestTemplate();
            ShowTemplateDialog(licenseRequestTemplate);

            return Result.Success;
        }

        private string GenerateLicenseRequestTemplate()
        {
            // Resolved relative to the loaded assembly, so the template must sit in an
            // EmailTemplate folder next to the plugin DLL.
            string templateFilePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(GetType().Assembly.Location), "EmailTemplate", "LicenseRequestTemplate.txt");
            string template;
            try
            {
                template = System.IO.File.ReadAllText(templateFilePath);
            }
            catch (System.Exception ex)
            {
                RhinoApp.WriteLine("Failed to read the template file: " + ex.Message);
                // The empty string still goes to ShowTemplateDialog, which then shows a blank text
                // box.
                return string.Empty;
            }

            // String.Replace swaps every occurrence of each placeholder, and any other braces are
            // left as written; the date is eight digits with no separators, and both lookups run
            // even if their placeholder is absent.
            return template
                .Replace("{ComputerName}", Environment.MachineName)
                .Replace("{Domain}", Environment.UserDomainName)
                .Replace("{MacAddress}", GetMacAddress())
                .Replace("{Date}", DateTime.Now.ToString("yyyyMMdd"))
                .Replace("{IPAddress}", GetLocalIPAddress());
        }




        private void ShowTemplateDialog(string template)
        {
            var form = new System.Windows.Forms.Form
            {
                Text = "License Request Template",
                Width = 600,
                Height = 400,
                StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen
            };

            var textBox = new System.Windows.Forms.TextBox
            {
                Multiline = true,
                ReadOnly = true,
                Dock = System.Windows.Forms.DockStyle.Fill,
                Text = template
            };

            var copyButton = new System.Windows.Forms.Button
            {
                Text = "Copy to Clipboard",
                Dock = System.Windows.Forms.DockStyle.Bottom
            };
            // Copies the filled template string itself; the text box is read-only, so this matches
            // what is displayed.
            copyButton.Click += (sender, e) => System.Windows.Forms.Clipboard.SetText(template);

            form.Controls.Add(textBox);
            form.Controls.Add(copyButton);
            // Modal, so RunCommand does not return until the user closes the form.
            form.ShowDialog();
        }



        /// <summary>
        /// Returns the address of the first interface reported as Up, whatever its type.
        /// PhysicalAddress formats it as hex digits with no separators, for example 001A2B3C4D5E.
        /// When no interface is Up, it returns "N/A".
        /// </summary>
        private string GetMacAddress()
        {
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.OperationalStatus == OperationalStatus.Up)
                {
                    return nic.GetPhysicalAddress().ToString();
                }
            }
            return "N/A";
        }

        private string GetLocalIPAddress()
        {
            string localIP = "N/A";
            // Resolves the host's own name and keeps the first IPv4 (InterNetwork) entry, skipping
            // IPv6; "N/A" remains when none is found.
            var host = Dns.GetHostEntry(Dns.GetHostName());

            foreach (IPAddress ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    localIP = ip.ToString();
                    break;
                }
            }
            return localIP;
        }
    }
}
