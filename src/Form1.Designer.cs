namespace LoopPuzzle
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// ループの法則を解く
    /// </summary>
    partial class Form1 : Form
    {
        /// <summary>
        /// 画面の幅
        /// </summary>
        private double formWidth;

        /// <summary>
        /// 画面の縦幅高さ
        /// </summary>
        private double formHeight;

        /// <summary>
        /// グリッドの横方向数
        /// </summary>
        public static int gridDimensionX;

        /// <summary>
        /// グリッドの縦方向数
        /// </summary>
        public static int gridDimensionY;

        /// <summary>
        /// イベント処理のデリゲート型
        /// </summary>
        private delegate void FollowSolvePuzzleDelegate();

        /// <summary>
        /// 必要なデザイナー変数
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// ツールストリップ
        /// </summary>
        private ToolStrip toolStrip1;
        /// <summary>
        /// 読込区切りボタン
        /// </summary>
        private ToolStripSeparator toolStripSeparator1;
        /// <summary>
        /// 元に戻る区切りボタン
        /// </summary>
        private ToolStripSeparator toolStripSeparator2;
        /// <summary>
        /// オプション区切りボタン
        /// </summary>
        private ToolStripSeparator toolStripSeparator3;
        /// <summary>
        /// ツールボタン
        /// </summary>
        private ToolStripButton[] toolStripButton;
        /// <summary>
        /// ボタン
        /// </summary>
        private Button[] button;

        /// <summary>
        /// テキストボックス
        /// </summary>
        public static MyTextBox[] textBox;
        /// <summary>
        /// コントロールを配置する方
        /// </summary>
        private PictureBox canvas;
        /// <summary>
        /// ステータスバー
        /// </summary>
        private StatusStrip statusStrip1;
        /// <summary>
        /// ステータスバーの表示用テキスト
        /// </summary>
        private ToolStripStatusLabel toolStripStatusLabel1;
        /// <summary>
        /// ステータスバーの右端に表示する用テキスト
        /// </summary>
        private ToolStripStatusLabel toolStripStatusLabel2;

        /// <summary>
        /// 作業用タイマー
        /// </summary>
        private Timer timer1;

        /// <summary>
        /// フォームデザイナーで生成されたコード
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButton = new System.Windows.Forms.ToolStripButton[11];
            for (int i = 0; i < this.toolStripButton.Length; ++i)
            {
                this.toolStripButton[i] = new System.Windows.Forms.ToolStripButton();
            }
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel2 = new System.Windows.Forms.ToolStripStatusLabel();
            this.button = new System.Windows.Forms.Button[11];
            for (int i = 0; i < this.button.Length; ++i)
            {
                this.button[i] = new System.Windows.Forms.Button();
            }
            textBox = new MyTextBox[gridDimensionX * gridDimensionY];
            for (int i = 0; i < textBox.Length; ++i)
            {
                textBox[i] = new MyTextBox();
            }
            this.canvas = new System.Windows.Forms.PictureBox();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            toolStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();

            //
            // toolStrip1
            // 
            this.toolStrip1.BackColor = System.Drawing.SystemColors.Control;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton[0],
            this.toolStripButton[1],
            this.toolStripSeparator1,
                               this.toolStripButton[2],
                               this.toolStripButton[3], 
                               this.toolStripButton[4],
                               this.toolStripSeparator2,
                               this.toolStripButton[5],
                               this.toolStripButton[6],
                               this.toolStripSeparator3,
                               this.toolStripButton[7],
                               this.toolStripButton[8],
                               this.toolStripButton[9],
                               this.toolStripButton[10]
            });
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.AutoSize = true;
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripButton
            // 
            this.toolStripButton[0].Image = ((System.Drawing.Image)(resources.GetObject("読込ToolStripMenuItem.Image")));
            this.toolStripButton[0].ImageTransparentColor = System.Drawing.Color.White;
            this.toolStripButton[0].Name = "toolStripButton0";
            this.toolStripButton[0].Size = new System.Drawing.Size(48, 22);
            this.toolStripButton[0].ToolTipText = "データ読込";
            this.toolStripButton[0].Click += new System.EventHandler(this.読込ToolStripMenuItem_Click);
            // 
            this.toolStripButton[1].Image = ((System.Drawing.Image)(resources.GetObject("保存ToolStripMenuItem.Image")));
            this.toolStripButton[1].ImageTransparentColor = System.Drawing.Color.White;
            this.toolStripButton[1].Name = "toolStripButton1";
            this.toolStripButton[1].Size = new System.Drawing.Size(48, 22);
            this.toolStripButton[1].ToolTipText = "データ保存";
            this.toolStripButton[1].Enabled = false;
            this.toolStripButton[1].Click += new System.EventHandler(this.保存ToolStripMenuItem_Click);
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            this.toolStripButton[2].Image = ((System.Drawing.Image)(resources.GetObject("ページ設定ToolStripMenuItem.Image")));
            this.toolStripButton[2].ImageTransparentColor = System.Drawing.Color.White;
            this.toolStripButton[2].Name = "toolStripButton2";
            this.toolStripButton[2].Size = new System.Drawing.Size(48, 22);
            this.toolStripButton[2].ToolTipText = "ページ設定";
            this.toolStripButton[2].Click += new System.EventHandler(this.ページ設定ToolStripMenuItem_Click);
            // 
            this.toolStripButton[3].Image = ((System.Drawing.Image)(resources.GetObject("プレビューToolStripMenuItem.Image")));
            this.toolStripButton[3].ImageTransparentColor = System.Drawing.Color.White;
            this.toolStripButton[3].Name = "toolStripButton3";
            this.toolStripButton[3].Size = new System.Drawing.Size(48, 22);
            this.toolStripButton[3].ToolTipText = "印刷プレビュー";
            this.toolStripButton[3].Click += new System.EventHandler(this.プレビューToolStripMenuItem_Click);
            // 
            this.toolStripButton[4].Image = ((System.Drawing.Image)(resources.GetObject("印刷ToolStripMenuItem.Image")));
            this.toolStripButton[4].ImageTransparentColor = System.Drawing.Color.White;
            this.toolStripButton[4].Name = "toolStripButton4";
            this.toolStripButton[4].Size = new System.Drawing.Size(48, 22);
            this.toolStripButton[4].ToolTipText = "印刷";
            this.toolStripButton[4].Click += new System.EventHandler(this.印刷ToolStripMenuItem_Click);
            //
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            // 
            this.toolStripButton[5].Image = ((System.Drawing.Image)(resources.GetObject("元に戻るToolStripMenuItem.Image")));
            this.toolStripButton[5].ImageTransparentColor = System.Drawing.Color.White;
            this.toolStripButton[5].Name = "toolStripButton5";
            this.toolStripButton[5].Size = new System.Drawing.Size(48, 22);
            this.toolStripButton[5].ToolTipText = "元に戻る";
            this.toolStripButton[5].Enabled = false;
            this.toolStripButton[5].Click += new System.EventHandler(this.toolStripButton5_Click);
            // 
            this.toolStripButton[6].Image = ((System.Drawing.Image)(resources.GetObject("やり直しToolStripMenuItem.Image")));
            this.toolStripButton[6].ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton[6].Name = "toolStripButton6";
            this.toolStripButton[6].Size = new System.Drawing.Size(48, 22);
            this.toolStripButton[6].ToolTipText = "やり直し";
            this.toolStripButton[6].Click += new System.EventHandler(this.toolStripButton6_Click);
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            // 
            this.toolStripButton[7].Image = ((System.Drawing.Image)(resources.GetObject("中止ToolStripMenuItem.Image")));
            this.toolStripButton[7].ImageTransparentColor = System.Drawing.Color.White;
            this.toolStripButton[7].Name = "toolStripButton7";
            this.toolStripButton[7].Size = new System.Drawing.Size(48, 22);
            this.toolStripButton[7].ToolTipText = "中止";
            this.toolStripButton[7].Enabled = false;
            this.toolStripButton[7].Click += new System.EventHandler(this.toolStripButton7_Click);
            // 
            this.toolStripButton[8].Image = ((System.Drawing.Image)(resources.GetObject("オプションToolStripMenuItem.Image")));
            this.toolStripButton[8].ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton[8].Name = "toolStripButton8";
            this.toolStripButton[8].Size = new System.Drawing.Size(48, 22);
            this.toolStripButton[8].ToolTipText = "オプション設定";
            this.toolStripButton[8].Click += new System.EventHandler(this.toolStripButton8_Click);
            //
            this.toolStripButton[9].Image = ((System.Drawing.Image)(resources.GetObject("ヘルプToolStripMenuItem.Image")));
            this.toolStripButton[9].ImageTransparentColor = System.Drawing.Color.White;
            this.toolStripButton[9].Name = "toolStripButton9";
            this.toolStripButton[9].Size = new System.Drawing.Size(48, 22);
            this.toolStripButton[9].ToolTipText = "ヘルプ";
            this.toolStripButton[9].Click += new System.EventHandler(this.toolStripButton9_Click);
            // 
            this.toolStripButton[10].Image = ((System.Drawing.Image)(resources.GetObject("終了ToolStripMenuItem.Image")));
            this.toolStripButton[10].ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton[10].Name = "toolStripButton10";
            this.toolStripButton[10].Size = new System.Drawing.Size(48, 22);
            this.toolStripButton[10].ToolTipText = "終了";
            this.toolStripButton[10].Click += new System.EventHandler(this.toolStripButton10_Click);

            //
            // timer1 (作業用)
            // 
            this.timer1.Interval = 250;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);

            //
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.toolStripStatusLabel1,
                this.toolStripStatusLabel2
            });
            this.statusStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.statusStrip1.AutoSize = true;
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.TabIndex = 22;
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(0, 17);
            // 
            // toolStripStatusLabel2
            // 
            this.toolStripStatusLabel2.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripStatusLabel2.Name = "toolStripStatusLabel2";
            this.toolStripStatusLabel2.Size = new System.Drawing.Size(0, 17);

            //
            // button
            //
            for (int i = 0; i < button.Length; i++)
            {
                this.button[i].AutoSize = true;
                this.button[i].AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
                this.button[i].Name = String.Format("button{0}", i);
                this.button[i].TabIndex = i + 2;
                this.button[i].UseVisualStyleBackColor = true;
                if ((i >= 6) && (i < 11))
                {
                    if (i == 6)
                    {
                        this.button[i].Text = "&B";
                    }
                    else
                    {
                        this.button[i].Text = String.Format("&{0}", i - 7);
                    }

                    this.button[i].Click += new System.EventHandler(this.button_Click);
                }
            }
            this.button[0].Text = "自動出題(&A)";
            this.button[1].Text = "入力出題(&M)";
            this.button[2].Text = "パターン出題(&P)";
            this.button[3].Text = "次解答(&N)";
            this.button[4].Text = "全解答(&S)";
            this.button[5].Text = "解答クリア(&C)";
            this.button[0].Click += new System.EventHandler(this.button0_Click);
            this.button[1].Click += new System.EventHandler(this.button1_Click);
            this.button[2].Click += new System.EventHandler(this.button2_Click);
            this.button[3].Click += new System.EventHandler(this.button3_Click);
            this.button[4].Click += new System.EventHandler(this.button4_Click);
            this.button[5].Click += new System.EventHandler(this.button5_Click);

            //
            // Form
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = false;
            this.ClientSize = new Size((int)formWidth, (int)formHeight);
            //
            for (int i = 0; i < this.button.Length; i++)
            {
                this.Controls.Add(this.button[i]);
            }

            this.Controls.Add(this.statusStrip1);

            this.Controls.Add(this.toolStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Form1";

            this.Load += new System.EventHandler(this.Form1_Load);
            this.SizeChanged += new System.EventHandler(this.Form1_SizeChanged);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

            /// <summary>
            /// ステータスラベル設定のデリゲート型
            /// </summary>
            private delegate void SetStatusLabelDelegate(int flags, string str);

    }
}
