/*
 * Runs a Windows Forms checker that looks for two installed programs and for trusted-zone entries,
 * and offers one button per item to install or configure what is missing. Program.Main opens
 * Form2, whose check button scans the machine-wide Uninstall registry keys for the two programs
 * and asks IeTrustedSite whether the configured host is in the trusted zone. Only the action
 * buttons whose check failed are then enabled. IeTrustedSite writes per-user zone map entries
 * under HKCU, opening or creating each key through RegistryKeyExtension. One installer is
 * downloaded asynchronously and launched when the download ends; the other button opens a web page
 * with the default handler.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Principal;
using System.Windows.Forms;
using PISSystemCheck.Properties;
using Microsoft.Win32;

namespace PISSystemCheck
{
    /// <summary>
    /// Dialog that shows one row per check, with a result label and an action button; the action
    /// buttons start disabled in the designer, so they become usable only after a check has run.
    /// </summary>
    public class Form2 : Form
    {
        private Label StatusTxt;
        private TableLayoutPanel tableLayoutPanel1;
        private Label label2;
        private Label label1;
        private Label label7;
        private Label label4;
        private Label TrustSiteResult;
        private Button SetTrustSiteBtn;
        private Label label6;
        private Button SetSignControlBtn;
        private Label SignControlResult;
        private Label label8;
        private Button SetAdobeBtn;
        private Label AdobeResult;
        private Button ChkBtn;
        private Button button1;
        /// <summary>
        /// Shares a panel with SignControlResult, drawn in the same cell, so the label is hidden
        /// whenever the bar is meant to show.
        /// </summary>
        private ProgressBar progressBar1;
        private Panel panel1;
        private Panel panel2;
        /// <summary>
        /// Shares a panel with AdobeResult; SetAdobeBtn_Click hides the label while this bar tracks
        /// the download.
        /// </summary>
        private ProgressBar progressBar2;
        private Panel panel3;
        /// <summary>
        /// Designer container; Dispose releases it together with the form.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public Form2()
        {
            InitializeComponent();
            // Both bars stay hidden until a download starts, so the result labels under them can
            // be read.
            progressBar1.Visible = false;
            progressBar2.Visible = false;
        }

        /// <summary>
        /// Each check sets its label text and colour, blue when found and red when missing, and
        /// enables its action button only when missing. The three checks run in order on the UI
        /// thread, so the form does not respond until all registry scans finish.
        /// </summary>
        private void ChkBtn_Click(object sender, EventArgs e)
        {
            TrustSiteResult.Visible = true;
            AdobeResult.Visible = true;
            SignControlResult.Visible = true;
            if (SignControlDiag())
            {
                SignControlResult.Text = "已安裝";
                SignControlResult.ForeColor = Color.Blue;
                SetSignControlBtn.Enabled = false;
            }
            else
            {
                SignControlResult.Text = "未安裝";
                SignControlResult.ForeColor = Color.Red;
                SetSignControlBtn.Enabled = true;
            }
            if (CheckAdobe())
            {
                AdobeResult.Text = "已安裝";
                AdobeResult.ForeColor = Color.Blue;
                SetAdobeBtn.Enabled = false;
            }
            else
            {
                AdobeResult.Text = "未安裝";
                AdobeResult.ForeColor = Color.Red;
                SetAdobeBtn.Enabled = true;
            }
            if (IeTrustedSite.CheckWebSite("https://pay.cityportal.gov.example"))
            {
                TrustSiteResult.Text = "已設定";
                TrustSiteResult.ForeColor = Color.Blue;
                SetTrustSiteBtn.Enabled = false;
            }
            else
            {
                TrustSiteResult.Text = "未設定";
                TrustSiteResult.ForeColor = Color.Red;
                SetTrustSiteBtn.Enabled = true;
            }
        }

        /// <summary>
        /// Scans the 32-bit view first, then the native Uninstall key, returning true on the first
        /// DisplayName that contains the component name. A missing root key is skipped, and any
        /// exception while reading one entry is swallowed so the scan goes on to the next subkey;
        /// false means neither key held a match.
        /// </summary>
        private bool SignControlDiag()
        {
            // Uninstall
            // 64 位元系統的 32 位元應用程式查看 WOW6432Node，其餘查看 Uninstall
            string regRootPath = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall";

            foreach (string rootPath in new[] { regRootPath, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall" })
            using (RegistryKey rootKey = Registry.LocalMachine.OpenSubKey(rootPath))
            {
                if (rootKey == null)
                    continue;

                foreach (string subKeyName in rootKey.GetSubKeyNames())
                {
                    using (RegistryKey appKey = rootKey.OpenSubKey(subKeyName))
                    {
                        try
                        {
                            if (appKey.GetValue("DisplayName") != null)
                            {
                                string appName = appKey.GetValue("DisplayName").ToString();

                                if (appName.IndexOf("跨平台網頁元件") > -1)
                                {
                                    return true;
                                }
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Same two Uninstall keys as SignControlDiag, in the same order, matched on a fixed
        /// display-name substring. The substring test is case-sensitive, because IndexOf with a
        /// string uses the current culture without ignoring case.
        /// </summary>
        private bool CheckAdobe()
        {
            string regRootPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

            string regRootPath_64 = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";

            using (RegistryKey rootKey = Registry.LocalMachine.OpenSubKey(regRootPath_64))
            {
                if (rootKey != null)
                {
                    foreach (string subKeyName in rootKey.GetSubKeyNames())
                    {
                        using (RegistryKey appKey = rootKey.OpenSubKey(subKeyName))
                        {
                            // Entries without a DisplayName value return null here and are skipped
                            // by the null test below.
                            var appName = appKey.GetValue("DisplayName");

                            if (appName != null && appName.ToString().IndexOf("Adobe Acrobat Reader DC") > -1)
                                return true;
                        }
                    }
                }
            }

            using (RegistryKey rootKey = Registry.LocalMachine.OpenSubKey(regRootPath))
            {
                if (rootKey != null)
                {
                    foreach (string subKeyName in rootKey.GetSubKeyNames())
                    {
                        using (RegistryKey appKey = rootKey.OpenSubKey(subKeyName))
                        {
                            var appName = appKey.GetValue("DisplayName");

                            if (appName != null && appName.ToString().IndexOf("Adobe Acrobat Reader DC") > -1)
                                return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Both addresses contain letters, so AddSite takes its URI path for each, writing the
        /// scheme of each address as the value name. The message box appears after both writes; an
        /// exception from either write is not caught here.
        /// </summary>
        private void SetTrustSiteBtn_Click(object sender, EventArgs e)
        {
            IeTrustedSite.AddSite("https://pay.cityportal.gov.example");
            IeTrustedSite.AddSite("http://uatpay.cityportal.gov.example");
            MessageBox.Show("設定完成!");
        }

        /// <summary>
        /// Only opens a page with the shell's default handler; nothing is installed from here. The
        /// button stays disabled on success or failure until the next check re-enables it.
        /// </summary>
        private void SetSignControlBtn_Click(object sender, EventArgs e)
        {
            try
            {
                progressBar1.Visible = false;
                SignControlResult.Visible = false;
                SetSignControlBtn.Enabled = false;
                System.Diagnostics.Process.Start("http://moica.nat.gov.tw/rao_plugin.html");
            }
            catch (Exception ex)
            {
                MessageBox.Show("安裝失敗!原因:" + ex.Message);
            }
            SetSignControlBtn.Enabled = false;
        }

        /// <summary>
        /// 檔案下載進度百分比變更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SignControl_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            progressBar1.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// 檔案下載完成時的觸發事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SignControl_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            progressBar1.Visible = false;
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message);
            }
            else
            {
                // UserState is expected to hold the path of the downloaded file, which is then
                // started as a process.
                System.Diagnostics.Process.Start(e.UserState.ToString());
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void SetAdobeBtn_Click(object sender, EventArgs e)
        {
            // The installer lands in the roaming application data folder under a fixed name, so a
            // later download overwrites the earlier file.
            string fileUri = @"https://ardownload.adobe.com/pub/adobe/reader/win/AcrobatDC/1500720033/AcroRdrDC1500720033_zh_TW.exe";
            string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string installFile = Path.Combine(appDataPath, "AcroRdrDC1500720033_zh_TW.exe");

            try
            {
                progressBar2.Visible = true;
                AdobeResult.Visible = false;
                SetAdobeBtn.Enabled = false;
                WebClient web = new WebClient();
                web.DownloadFileCompleted += Adobe_DownloadFileCompleted;
                web.DownloadProgressChanged += Adobe_DownloadProgressChanged;
                // The file path is also passed as the user state, which is how
                // Adobe_DownloadFileCompleted learns what to launch. Only failures raised before
                // the download starts reach the catch below; network errors arrive later in
                // e.Error.
                web.DownloadFileAsync(new Uri(fileUri), installFile, installFile);
            }
            catch (Exception ex)
            {
                MessageBox.Show("安裝失敗!原因:" + ex.Message);
            }
        }

        /// <summary>
        /// WebClient raises its async events through the synchronization context captured when the
        /// download started, so the bar can be set here without Invoke.
        /// </summary>
        private void Adobe_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            progressBar2.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// AdobeResult stays hidden and SetAdobeBtn stays disabled after completion; only a new
        /// check brings them back.
        /// </summary>
        private void Adobe_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            ((WebClient)sender).Dispose();
            progressBar2.Visible = false;
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message);
            }
            else
            {
                try
                {
                    // Starting the downloaded executable can fail, for example when the user
                    // declines elevation, so that case gets its own message.
                    System.Diagnostics.Process.Start(e.UserState.ToString());
                }
                catch (Exception ex)
                {
                    MessageBox.Show("安裝失敗!原因:" + ex.Message);
                }
            }
        }

        // 取得系統平台  64 or 32 bit
        private int GetOSArchitecture()
        {
            // A 32-bit process on 64-bit Windows sees x86 here, so this reports the architecture
            // of the process rather than the machine.
            string pa = System.Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE");
            // Compares only the first three characters, ignoring case: null, empty or x86 give 32,
            // and a value such as AMD64 gives 64.
            return ((String.IsNullOrEmpty(pa) || String.Compare(pa, 0, "x86", 0, 3, true) == 0) ? 32 : 64);
        }

        /// <summary>
        /// 清除任何使用中的資源。
        /// </summary>
        /// <param name="disposing">如果應該處置 Managed 資源則為 true，否則為 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form 設計工具產生的程式碼

        /// <summary>
        /// 此為設計工具支援所必須的方法 - 請勿使用程式碼編輯器修改
        /// 這個方法的內容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form2));
            this.StatusTxt = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.TrustSiteResult = new System.Windows.Forms.Label();
            this.SetTrustSiteBtn = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.SetSignControlBtn = new System.Windows.Forms.Button();
            this.SignControlResult = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.SetAdobeBtn = new System.Windows.Forms.Button();
            this.AdobeResult = new System.Windows.Forms.Label();
            this.ChkBtn = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.progressBar2 = new System.Windows.Forms.ProgressBar();
            this.panel3 = new System.Windows.Forms.Panel();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            this.StatusTxt.Font = new System.Drawing.Font("新細明體", 12F);
            this.StatusTxt.Location = new System.Drawing.Point(249, 274);
            this.StatusTxt.Name = "StatusTxt";
            this.StatusTxt.Padding = new System.Windows.Forms.Padding(0, 10, 0, 0);
            this.StatusTxt.Size = new System.Drawing.Size(170, 33);
            this.StatusTxt.TabIndex = 6;
            this.StatusTxt.Text = "下載中請稍候...";
            this.StatusTxt.Visible = false;
            this.tableLayoutPanel1.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Single;
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 29.74515F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 47.24678F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 23.00807F));
            this.tableLayoutPanel1.Controls.Add(this.label2, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.label7, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.label4, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.SetTrustSiteBtn, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.label6, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.SetSignControlBtn, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.label8, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.SetAdobeBtn, 2, 3);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.panel2, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.panel3, 1, 1);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(12, 68);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 15F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 17F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 17F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 17F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(614, 196);
            this.tableLayoutPanel1.TabIndex = 5;
            this.label2.Font = new System.Drawing.Font("新細明體", 16F);
            this.label2.Location = new System.Drawing.Point(186, 1);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(282, 38);
            this.label2.TabIndex = 1;
            this.label2.Text = "檢核結果";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.label1.Font = new System.Drawing.Font("新細明體", 16F);
            this.label1.Location = new System.Drawing.Point(4, 1);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(175, 38);
            this.label1.TabIndex = 0;
            this.label1.Text = "檢核項目";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.label7.Font = new System.Drawing.Font("新細明體", 16F);
            this.label7.Location = new System.Drawing.Point(475, 1);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(133, 38);
            this.label7.TabIndex = 10;
            this.label7.Text = "安裝及設定";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.label4.Font = new System.Drawing.Font("新細明體", 16F);
            this.label4.Location = new System.Drawing.Point(4, 45);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(175, 43);
            this.label4.TabIndex = 3;
            this.label4.Text = "信任網站";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.TrustSiteResult.Font = new System.Drawing.Font("新細明體", 16F);
            this.TrustSiteResult.Location = new System.Drawing.Point(5, 0);
            this.TrustSiteResult.Name = "TrustSiteResult";
            this.TrustSiteResult.Size = new System.Drawing.Size(274, 43);
            this.TrustSiteResult.TabIndex = 6;
            this.TrustSiteResult.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.SetTrustSiteBtn.Enabled = false;
            this.SetTrustSiteBtn.Font = new System.Drawing.Font("新細明體", 12F);
            this.SetTrustSiteBtn.Location = new System.Drawing.Point(475, 48);
            this.SetTrustSiteBtn.Name = "SetTrustSiteBtn";
            this.SetTrustSiteBtn.Size = new System.Drawing.Size(133, 37);
            this.SetTrustSiteBtn.TabIndex = 12;
            this.SetTrustSiteBtn.Text = "設定";
            this.SetTrustSiteBtn.UseVisualStyleBackColor = true;
            this.SetTrustSiteBtn.Click += new System.EventHandler(this.SetTrustSiteBtn_Click);
            this.label6.Font = new System.Drawing.Font("新細明體", 16F);
            this.label6.Location = new System.Drawing.Point(4, 95);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(175, 43);
            this.label6.TabIndex = 8;
            this.label6.Text = "簽章元件";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.SetSignControlBtn.Enabled = false;
            this.SetSignControlBtn.Font = new System.Drawing.Font("新細明體", 12F);
            this.SetSignControlBtn.Location = new System.Drawing.Point(475, 98);
            this.SetSignControlBtn.Name = "SetSignControlBtn";
            this.SetSignControlBtn.Size = new System.Drawing.Size(133, 37);
            this.SetSignControlBtn.TabIndex = 14;
            this.SetSignControlBtn.Text = "下載安裝";
            this.SetSignControlBtn.UseVisualStyleBackColor = true;
            this.SetSignControlBtn.Click += new System.EventHandler(this.SetSignControlBtn_Click);
            this.SignControlResult.Font = new System.Drawing.Font("新細明體", 16F);
            this.SignControlResult.Location = new System.Drawing.Point(4, 0);
            this.SignControlResult.Name = "SignControlResult";
            this.SignControlResult.Size = new System.Drawing.Size(276, 43);
            this.SignControlResult.TabIndex = 9;
            this.SignControlResult.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.label8.Font = new System.Drawing.Font("新細明體", 16F);
            this.label8.Location = new System.Drawing.Point(4, 145);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(166, 43);
            this.label8.TabIndex = 15;
            this.label8.Text = "Adobe Reader DC";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.SetAdobeBtn.Enabled = false;
            this.SetAdobeBtn.Font = new System.Drawing.Font("新細明體", 12F);
            this.SetAdobeBtn.Location = new System.Drawing.Point(475, 148);
            this.SetAdobeBtn.Name = "SetAdobeBtn";
            this.SetAdobeBtn.Size = new System.Drawing.Size(133, 37);
            this.SetAdobeBtn.TabIndex = 17;
            this.SetAdobeBtn.Text = "下載安裝";
            this.SetAdobeBtn.UseVisualStyleBackColor = true;
            this.SetAdobeBtn.Click += new System.EventHandler(this.SetAdobeBtn_Click);
            this.AdobeResult.Font = new System.Drawing.Font("新細明體", 16F);
            this.AdobeResult.Location = new System.Drawing.Point(4, 0);
            this.AdobeResult.Name = "AdobeResult";
            this.AdobeResult.Size = new System.Drawing.Size(275, 43);
            this.AdobeResult.TabIndex = 16;
            this.AdobeResult.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.ChkBtn.Font = new System.Drawing.Font("新細明體", 12F);
            this.ChkBtn.Image = global::PISSystemCheck.Properties.Resources._1463573038_f_check_256;
            this.ChkBtn.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.ChkBtn.Location = new System.Drawing.Point(252, 1);
            this.ChkBtn.Name = "ChkBtn";
            this.ChkBtn.Size = new System.Drawing.Size(160, 61);
            this.ChkBtn.TabIndex = 4;
            this.ChkBtn.Text = "一鍵檢測     ";
            this.ChkBtn.UseVisualStyleBackColor = true;
            this.ChkBtn.Click += new System.EventHandler(this.ChkBtn_Click);
            this.button1.Font = new System.Drawing.Font("新細明體", 12F);
            this.button1.Image = global::PISSystemCheck.Properties.Resources._1346035487_exit;
            this.button1.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.button1.Location = new System.Drawing.Point(491, 270);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(129, 37);
            this.button1.TabIndex = 7;
            this.button1.Text = "離開    ";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            this.progressBar1.Location = new System.Drawing.Point(56, 3);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(165, 34);
            this.progressBar1.TabIndex = 8;
            this.panel1.Controls.Add(this.progressBar1);
            this.panel1.Controls.Add(this.SignControlResult);
            this.panel1.Location = new System.Drawing.Point(186, 98);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(282, 43);
            this.panel1.TabIndex = 18;
            this.panel2.Controls.Add(this.progressBar2);
            this.panel2.Controls.Add(this.AdobeResult);
            this.panel2.Location = new System.Drawing.Point(186, 148);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(282, 44);
            this.panel2.TabIndex = 19;
            this.progressBar2.Location = new System.Drawing.Point(56, 3);
            this.progressBar2.Name = "progressBar2";
            this.progressBar2.Size = new System.Drawing.Size(165, 34);
            this.progressBar2.TabIndex = 17;
            this.panel3.Controls.Add(this.TrustSiteResult);
            this.panel3.Location = new System.Drawing.Point(186, 48);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(282, 43);
            this.panel3.TabIndex = 20;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(633, 316);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.StatusTxt);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.ChkBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form2";
            this.Text = "臺北市集中支付系統作業環境檢測工具";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }

    static class Program
    {
        /// <summary>
        /// 應用程式的主要進入點。
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Both calls must run before the first window is created for their settings to apply.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Application.Run(new Form2());
        }

        /// <summary>
        /// True when the current Windows identity holds the built-in Administrators role. Writes
        /// under HKLM would need that role, while the HKCU writes in IeTrustedSite do not.
        /// </summary>
        private static bool IsRunAsAdministrator()
        {
            WindowsIdentity wi = WindowsIdentity.GetCurrent();
            WindowsPrincipal wp = new WindowsPrincipal(wi);

            return wp.IsInRole(WindowsBuiltInRole.Administrator);
        }
    }


    /// <summary>
    /// IE Trusted Site
    /// </summary>
    static class IeTrustedSite
    {
        /// <summary>
        /// Each domain is stored as a parent key named by its trailing segments, with a subkey for
        /// the leading label; its values are named by scheme or by an asterisk and hold a zone
        /// number.
        /// </summary>
        private const string DOMAINS_KEY = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings\ZoneMap\Domains";
        /// <summary>
        /// Numbered RangeN subkeys; each one stores its address in the value named by RANGE_ADDRESS
        /// and its zone in per-scheme values.
        /// </summary>
        private const string RANGES_KEY = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings\ZoneMap\Ranges";
        /// <summary>
        /// Zone 2 is the trusted sites zone in the Windows Internet Settings zone numbering.
        /// </summary>
        private const int TRUSTED_SITE_CODE = 2;
        private const string ALL_PROTOCOL = "*";
        private const string HTTPS_PROTOCOL = "https";
        private const string RANGE_ADDRESS = ":Range";

        public static void AddSite(string address)
        {
            if (long.TryParse(address.Replace(".", ""), out _))
            {
                var ipList = address.Split(new[] { "." }, StringSplitOptions.None);
                AddIpAddress(ipList);
            }
            else
            {
                var uri = new Uri(address);
                string[] domainSplit = uri.Host.Split(new[] { "." }, StringSplitOptions.None);
                AddDomainName(domainSplit, uri.Scheme);
                // The zone setting is only written on the domain branch, not the IP branch.
                SetTrustedSiteSetting();
            }
        }
        private static void AddIpAddress(string[] segmentList)
        {
            // Uses exactly the first four parts, so fewer than four throws
            // IndexOutOfRangeException and any extra parts are dropped.
            string ipAddress = segmentList[0] + "." + segmentList[1] + "." + segmentList[2] + "." + segmentList[3];
            var rangeKey = GetRangeKey(ipAddress);
            rangeKey.SetValue(ALL_PROTOCOL, TRUSTED_SITE_CODE, RegistryValueKind.DWord);
            rangeKey.SetValue(RANGE_ADDRESS, ipAddress, RegistryValueKind.String);
        }


        /// <summary>
        /// For host a.b.c.d it opens Domains\b.c.d\a, the same layout AddFourSegmentDomainName
        /// writes. It reads the value named by the URI scheme and falls back to the asterisk value;
        /// when both are absent, Convert.ToInt32(null) gives 0 and the result is false.
        /// </summary>
        public static bool CheckWebSite(string domain)
        {
            bool result = false;

            using (var domainRegistryKey = Registry.CurrentUser.OpenSubKey(DOMAINS_KEY))
            {
                if (domainRegistryKey != null)
                {
                    var siteUri = new Uri(domain);
                    var seg = siteUri.Host.Split('.');
                    using (var hostKey = domainRegistryKey.OpenSubKey(string.Join(".", seg, 1, seg.Length - 1) + "\\" + seg[0]))
                    {
                        if (hostKey != null && Convert.ToInt32(hostKey.GetValue(siteUri.Scheme, hostKey.GetValue(ALL_PROTOCOL))) == TRUSTED_SITE_CODE)
                            result = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Walks Range1, Range2 and so on, creating each key when absent, and stops at the first
        /// slot with no address or with this same address. For example, if Range1 holds another
        /// address and Range2 does not exist, Range2 is created and returned, so repeating a call
        /// reuses that slot. The returned key is open for writing and the caller owns it.
        /// </summary>
        private static RegistryKey GetRangeKey(string ipAddress)
        {
            var currentUser = Registry.CurrentUser;

            for (int i = 1; i < int.MaxValue; i++)
            {
                RegistryKey rangeKey = currentUser.GetOrCreateSubKey(RANGES_KEY, "Range" + i);
                object existRange = rangeKey.GetValue(RANGE_ADDRESS);
                if (existRange == null)
                {
                    return rangeKey;
                }
                if (Convert.ToString(existRange) == ipAddress)
                    return rangeKey;
            }

            throw new Exception("No range slot can be used.");
        }

        /// <summary>
        /// Two parts become one key, three parts a parent of the last two with the first as subkey.
        /// Every other count goes to the four-part form, which reads parts 0 to 3.
        /// </summary>
        private static void AddDomainName(string[] segmentList, string protocol)
        {
            if (segmentList.Length == 2)
            {
                AddTwoSegmentDomainName(segmentList, protocol);
            }
            else if (segmentList.Length == 3)
            {
                AddThreeSegmentDomainName(segmentList, protocol);
            }
            else
            {
                AddFourSegmentDomainName(segmentList, protocol);
            }
        }

        private static void AddTwoSegmentDomainName(string[] segmentList, string protocol)
        {
            var currentUser = Registry.CurrentUser;
            string domainName = segmentList[0] + "." + segmentList[1];
            RegistryKey subDomainRegistryKey = currentUser.GetOrCreateSubKey(DOMAINS_KEY, domainName);
            SetDomainNameValue(subDomainRegistryKey, protocol);
        }

        private static void AddThreeSegmentDomainName(string[] segmentList, string protocol)
        {
            var currentUser = Registry.CurrentUser;
            string domainName = segmentList[1] + "." + segmentList[2];
            // The parent key has to exist before the prefix subkey can be created, because
            // CreateSubKey in RegistryKeyExtension throws when the parent is missing.
            currentUser.GetOrCreateSubKey(DOMAINS_KEY, domainName);
            string domainPrefix = segmentList[0];
            RegistryKey subDomainRegistryKey = currentUser.GetOrCreateSubKey(DOMAINS_KEY + "\\" + domainName, domainPrefix);
            SetDomainNameValue(subDomainRegistryKey, protocol);
        }

        private static void AddFourSegmentDomainName(string[] segmentList, string protocol)
        {
            var currentUser = Registry.CurrentUser;
            string domainName = segmentList[1] + "." + segmentList[2] + "." + segmentList[3];
            currentUser.GetOrCreateSubKey(DOMAINS_KEY, domainName);
            string domainPrefix = segmentList[0];
            RegistryKey subDomainRegistryKey = currentUser.GetOrCreateSubKey(DOMAINS_KEY + "\\" + domainName, domainPrefix);
            SetDomainNameValue(subDomainRegistryKey, protocol);
        }

        /// <summary>
        /// Adds the per-scheme value only when the asterisk value does not already mark the domain
        /// as trusted, since that value already covers every scheme.
        /// </summary>
        private static void SetDomainNameValue(RegistryKey subDomainRegistryKey, string protocol)
        {
            object domainValue = subDomainRegistryKey.GetValue(ALL_PROTOCOL);
            if (domainValue == null || Convert.ToInt32(domainValue) != TRUSTED_SITE_CODE)
            {
                subDomainRegistryKey.SetValue(protocol, TRUSTED_SITE_CODE, RegistryValueKind.DWord);

            }
        }

        private static void SetTrustedSiteSetting()
        {
            var currentUser = Registry.CurrentUser;
            // Opens or creates the Zones\2 key for the current user, then sets its value named
            // 2200 to 0.
            RegistryKey zoneTwo = currentUser.GetOrCreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\Zones", TRUSTED_SITE_CODE.ToString());
            if (zoneTwo != null)
                zoneTwo.SetValue("2200", "0", RegistryValueKind.DWord);
        }
    }


    /// <summary>
    /// RegistryKey extension method
    /// https://msdn.microsoft.com/en-us/library/microsoft.win32.registrykey(v=vs.110).aspx
    /// </summary>
    static class RegistryKeyExtension
    {
        /// <summary>
        /// Opens parentString\subString for writing and creates it when missing. The caller owns
        /// the returned key.
        /// </summary>
        public static RegistryKey GetOrCreateSubKey(this RegistryKey registryKey, string parentString, string subString)
        {
            RegistryKey result = registryKey.OpenSubKey(parentString + "\\" + subString, true);
            if (result == null)
                result = CreateSubKey(registryKey, parentString, subString);

            return result;
        }

        /// <summary>
        /// Requires the parent to exist already and throws otherwise; an existing subkey is opened
        /// rather than replaced, as RegistryKey.CreateSubKey does.
        /// </summary>
        public static RegistryKey CreateSubKey(this RegistryKey registryKey, string parentString, string subString)
        {
            using (RegistryKey parentKey = registryKey.OpenSubKey(parentString, true))
            {
                if (parentKey == null)
                    throw new Exception("BUG : parent key " + parentString + " is not exist.");

                return parentKey.CreateSubKey(subString);
            }
        }
    }
}
