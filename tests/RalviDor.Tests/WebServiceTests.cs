using System;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using AboFuncsServer;
using RalviDor;
using Xunit;

namespace RalviDor.Tests
{
    // The web service stand-in on a free port of this machine, with one customer; the web service
    // URL setting of RalviDor is pointed at it.
    public sealed class AboStandIn : IDisposable
    {
        public const string StartData = @"<STARTDATEN><IMAGE_PATH>http://127.0.0.1/bilder/</IMAGE_PATH>
  <KUNDE><KDNR>10/001</KDNR>
    <BENUTZER><BENUTZERNR>7</BENUTZERNR><PASSWORT>geheim</PASSWORT><BENUTZERNAME>anna</BENUTZERNAME><EMAIL>anna@kanzlei.example</EMAIL>
      <EMAILDESYNC>10-001_7_anna@desync.example</EMAILDESYNC><ADMIN>true</ADMIN></BENUTZER>
    <BENUTZER><BENUTZERNR>8</BENUTZERNR><PASSWORT>b</PASSWORT><BENUTZERNAME>bert</BENUTZERNAME></BENUTZER>
    <BENUTZER><BENUTZERNR>9</BENUTZERNR><PASSWORT>c</PASSWORT><BENUTZERNAME>carl</BENUTZERNAME>
      <EMAILDESYNC>10-001_9_carl@desync.example</EMAILDESYNC></BENUTZER>
    <BENUTZER><BENUTZERNR>10</BENUTZERNR><PASSWORT>d</PASSWORT><BENUTZERNAME>dora</BENUTZERNAME></BENUTZER>
  </KUNDE></STARTDATEN>";

        private readonly Server server;

        public AboStandIn()
        {
            server = new Server(new StartData(XElement.Parse(StartData)), FreePort());
            server.Start();
            PointAt(server.Url);
        }

        public string Url => server.Url;

        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        // Sets RalviDor's web service URL setting.
        public void PointAt(string url)
        {
            var settings = (ApplicationSettingsBase)typeof(Contact).Assembly.GetType("RalviDor.Properties.Settings").GetProperty("Default").GetValue(null);
            settings["RalviDor_raeWebService_abo_funcs"] = url;
        }

        public void Dispose()
        {
            server.Dispose();
        }
    }

    // Jobs on the FENBETEC web service, run against the stand-in (WinForms under Xvfb).
    public class WebServiceTests : IClassFixture<AboStandIn>
    {
        private readonly AboStandIn standIn;

        public WebServiceTests(AboStandIn standIn)
        {
            this.standIn = standIn;
        }

        // Mono's WinForms keeps to one UI thread per process: every job runs on this one STA thread.
        private static readonly Lazy<Control> uiThread = new Lazy<Control>(() =>
        {
            Control anchor = null;
            var ready = new ManualResetEvent(false);
            var thread = new Thread(() =>
            {
                anchor = new Control();
                anchor.CreateControl();
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            return anchor;
        });

        private static T OnSta<T>(Func<T> job)
        {
            T result = default(T);
            Exception error = null;
            var done = new ManualResetEvent(false);
            Control anchor = uiThread.Value;
            anchor.BeginInvoke((Action)(() =>
            {
                // Mono posts the WindowsFormsSynchronizationContext callbacks (the web service's completed
                // events) to the thread of the process's first control, which may be another test's thread
                // that pumps no messages: while the job runs, they are posted to this thread.
                WindowsFormsSynchronizationContext.AutoInstall = false;
                SynchronizationContext.SetSynchronizationContext(new AnchorContext(anchor));
                try { result = job(); }
                catch (Exception e) { error = e; }
                finally { WindowsFormsSynchronizationContext.AutoInstall = true; }
                done.Set();
            }));
            Assert.True(done.WaitOne(TimeSpan.FromSeconds(60)), "the dialog did not close");
            if (error != null)
                throw new Exception("job failed", error);
            return result;
        }

        private sealed class AnchorContext : SynchronizationContext
        {
            private readonly Control anchor;

            public AnchorContext(Control anchor)
            {
                this.anchor = anchor;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                anchor.BeginInvoke(d, state);
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                anchor.Invoke(d, state);
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }

        // Does what the user does while a modal form runs: step is called every 100 ms until it returns true.
        private static void WhileModal(Func<bool> step)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                if (!step())
                    timer.Start();
            };
            timer.Start();
        }

        private static T Control<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        // Nobody holds DeSync at the stand-in: the picker shows an empty list, and closing it returns nothing.
        [Fact]
        public void DeSyncUserPickerOffersNobodyWithoutDeSyncAndReturnsNothing()
        {
            string[] listed = null;
            Contact picked = OnSta(() =>
            {
                WhileModal(() =>
                {
                    Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Name == "frmDeSyncUsers");
                    if (form == null || !Control<ListView>(form, "lvDeSyncUsers").Visible)
                        return false;
                    listed = Control<ListView>(form, "lvDeSyncUsers").Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
                    Control<Button>(form, "btnOk").PerformClick();
                    return true;
                });
                return new DeSyncUsers().Show(7, "geheim");
            });

            Assert.Empty(listed);
            Assert.Null(picked);
        }

        [Fact]
        public void DeSyncUserPickerShowsTheNetworkErrorAndReturnsNothingWhenTheServiceIsUnreachable()
        {
            bool errorShown = false;
            standIn.PointAt("http://127.0.0.1:" + AboStandIn.FreePort() + "/abo_funcs.asmx");
            try
            {
                Contact picked = OnSta(() =>
                {
                    WhileModal(() =>
                    {
                        Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Name == "frmDeSyncUsers");
                        if (form == null || Control<Label>(form, "lblMessage").ForeColor != System.Drawing.Color.Red)
                            return false;
                        errorShown = Control<Label>(form, "lblMessage").Visible && !Control<ListView>(form, "lvDeSyncUsers").Visible;
                        return true;
                    });
                    return new DeSyncUsers().Show(7, "geheim");
                });
                Assert.Null(picked);
                Assert.True(errorShown);
            }
            finally
            {
                standIn.PointAt(standIn.Url);
            }
        }

        // The user-list control offers the users that hold a Player or Recorder subscription; the stand-in
        // gives nobody one. The service's list is kept in LocalBasePath\rmouserlist.xml and read from there later.
        [Fact]
        public void UserListControlOffersNoUserWithoutASubscriptionAndKeepsTheServiceList()
        {
            string cache = System.IO.Path.Combine(ValreRiaIni.LocalBasePath, "rmouserlist.xml");
            System.IO.File.Delete(cache);
            bool panelShown = true;
            try
            {
                string[] listed = OnSta(() =>
                {
                    var form = new Form { Width = 600, Height = 400 };
                    var userList = new FENBETECUserList { Dock = DockStyle.Fill, FENBETECUserNumber = "7", FENBETECPwd = "geheim" };
                    form.Controls.Add(userList);
                    string[] names = null;
                    int ticks = 0;
                    form.Shown += (sender, e) =>
                    {
                        userList.LoadLocalUserList();
                        userList.LoadFENBETECWebServiceUserList();
                        WhileModal(() =>
                        {
                            if (userList.ViewModeInfo != (int)FENBETECUserList.eViewMode.FENBETECWebServiceUserList)
                                return false;
                            if (names == null)
                            {
                                names = Control<ListView>(form, "lvFENBETECUsers").Items.Cast<ListViewItem>().Select(i => ((Contact)i.Tag).ShortName).ToArray();
                                // "AddNew" with the service unreachable: the failed request ends the loading panel
                                standIn.PointAt("http://127.0.0.1:" + AboStandIn.FreePort() + "/abo_funcs.asmx");
                                userList.OpenFENBETECWebserviceUserList();
                            }
                            if ((panelShown = Control<Panel>(form, "pnLoadUserInfo").Visible) && ++ticks < 50)
                                return false;
                            form.Close();
                            return true;
                        });
                    };
                    form.ShowDialog();
                    return names;
                });

                Assert.Equal(new[] { "GoBack" }, listed);
                Assert.Equal(new[] { "anna", "bert", "carl", "dora" }, XElement.Load(cache).Descendants("BENUTZERNAME").Select(n => n.Value));
                Assert.False(panelShown);
            }
            finally
            {
                standIn.PointAt(standIn.Url);
                System.IO.File.Delete(cache);
            }
        }

        [Fact]
        public void NewDeSyncContactIsTakenWhenTheServiceKnowsItsMailbox()
        {
            Contact contact = OnSta<Contact>(() =>
            {
                var form = new frmNewDeSyncContact();
                form.Shown += (sender, e) =>
                {
                    Control<TextBox>(form, "txtCustomerNr").Text = "10/001";
                    Control<TextBox>(form, "txtUserNumber").Text = "7";
                    Control<TextBox>(form, "txtUserName").Text = "anna";
                    Control<Button>(form, "btnOk").PerformClick();
                };
                return form.ShowDialog() == DialogResult.OK ? form.DeSyncUser : null;
            });

            Assert.NotNull(contact);
            Assert.Equal("anna", contact.ShortName);
            Assert.Equal(7, contact.FENBETECUserNumber);
            Assert.Equal("10/001", contact.FENBETECCustomerNumber);
            Assert.StartsWith("10-001_7_anna@", contact.EMailAddress);
        }
    }
}
