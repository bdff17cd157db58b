/*
 * A window that takes a netCDF input file and an output folder, then writes one grid per time step
 * of a model series into that folder. The constructor builds the controls inside one panel, and
 * LayoutForm positions them now and again on every resize, centring the panel and capping its
 * width. Clicking convert checks the paths, then tries the series stage, depth and days_since_dry
 * in turn. The first series that WriteSeriesToFolder writes without throwing ends the loop, and
 * one Progress window reports each file as it is written.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;
using JALTAVIK;

namespace DorviRa {
	public class MainForm : Form {
		#region constants
		//user interface layout constants
		private static readonly Font DEFAULT_FONT = new Font(FontFamily.GenericSansSerif, 8);
		private static readonly Color BACK_COLOR = Color.Beige;
		private static readonly Color TEXT_COLOR = Color.Black;
		private static readonly Color TEXT_BOX_COLOR = Color.White;
		private const int CONTROL_GAP_H = 10;
		private const int CONTROL_GAP_V_LARGE = 16;
		private const int CONTROL_GAP_V_MEDIUM = 5;
		private const int CONTROL_GAP_V_SMALL = 2;
		private const int FORM_BORDER_WIDTH = CONTROL_GAP_H;	// assume form border is symetrically sized
		private const int BUTTON_WIDTH = 90;
		private const int BUTTON_HEIGHT = 35;
		private const int BROWSE_BUTTON_SIDE = 25;
		private const int MINIMUM_FORM_WIDTH = 450;
		private const int MAXIMUM_PANEL_WIDTH = 600;
		private const int LABEL_HEIGHT = 17;

		/// <summary>
		/// Passed to the Progress window created in convert_Click.
		/// </summary>
		public const int MESSAGE_WAIT_TIME = 3000; //in milliseconds

		//DRASARIO grid constants
		private static readonly MapInfo DRASARIO_MAPINFO = new MapInfo(DRASARIO_XCORNER, DRASARIO_YCORNER, DRASARIO_CELLSIZE);
		
		//netcdf format and name constants
		private const string DRASARIO_VARIABLE_NAME = "stage";
		private const int DRASARIO_NCOLS = 287;
		private const int DRASARIO_NROWS = 405;
		/// <summary>
		/// Grid origin and cell size for DRASARIO_MAPINFO. Because they are const, their values are
		/// ready when that static field is initialised, even though they are declared after it.
		/// </summary>
		private const int DRASARIO_XCORNER = 463200;
		private const int DRASARIO_YCORNER = 2790000;
		private const int DRASARIO_CELLSIZE = 400;
		#endregion


		private System.ComponentModel.IContainer components;

		#region user interface elements
		private Panel controlPanel;
		private Label inputFileLabel;
		/// <summary>
		/// Public fields. convert_Click also changes inputFile.Text when it appends the .nc
		/// extension.
		/// </summary>
		public TextBox inputFile;
		private Button inputFileBrowse;
		private Label outputFolderLabel;
		public TextBox outputFolder;
		private Button outputFolderBrowse;
		private Button convert;
		private PictureBox about; 
		#endregion

		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		#region constructors
		/// <summary>
		/// Sets only form-level properties and the icon; every control is created in the
		/// constructor instead.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.SuspendLayout();
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(324, 327);
			this.Icon = ((Icon) (resources.GetObject("$this.Icon")));
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "DRASARIO NetCDFtoGrid";
			this.ResumeLayout(false);

		}
		/// <summary>
		/// InitializeComponent must run first. The controls are then created and added, LayoutForm
		/// places them, and only after that can MinimumSize use the laid-out panel height.
		/// </summary>
		public MainForm() {
			this.InitializeComponent();
			this.BackColor = BACK_COLOR;

			// 
			// controlPanel
			//
			this.controlPanel = new Panel();
			this.Controls.Add(this.controlPanel);
			
			//treat images (browse buttons) first
			//overload image for browse buttons
			Image image = RasterToNetCDF.Properties.Resources.folderopen.ToBitmap();
			// Example: 25 * 0.7 = 17.5, which truncates to a 17x17 thumbnail.
			float scale = (float) 7 / 10;
			Image thumbNail = new Bitmap((int) (BROWSE_BUTTON_SIDE * scale), (int) (BROWSE_BUTTON_SIDE * scale));
			Graphics graphic = Graphics.FromImage(thumbNail);
			graphic.DrawImage(image, 0, 0, thumbNail.Width, thumbNail.Height);
			// The graphics object and the source icon are released once drawn; the thumbnail
			// itself stays alive because both browse buttons use it.
			graphic.Dispose();
			image.Dispose();

			//
			// inputFileLabel
			//
			this.inputFileLabel = new Label();
			this.inputFileLabel.Text = "input netCDF file:";
			// This width is copied once from the panel here; LayoutForm sets the label's position
			// and height but never its width.
			this.inputFileLabel.Width = this.controlPanel.Width;
			this.formatControl(this.inputFileLabel);
			this.controlPanel.Controls.Add(this.inputFileLabel);

			//
			// inputFile
			//
			this.inputFile = new TextBox();
			this.formatControl(this.inputFile);
			this.controlPanel.Controls.Add(this.inputFile);

			// 
			// inputFileBrowse
			//
			this.inputFileBrowse = new Button();
			this.inputFileBrowse.Image = thumbNail;
			this.inputFileBrowse.Width = BROWSE_BUTTON_SIDE;
			this.inputFileBrowse.Height = BROWSE_BUTTON_SIDE;
			this.formatControl(this.inputFileBrowse);
			this.inputFileBrowse.Click += this.inputFileBrowse_Click;
			this.controlPanel.Controls.Add(this.inputFileBrowse);

			//
			// outputFolderLabel
			//
			this.outputFolderLabel = new Label();
			this.outputFolderLabel.Text = "output folder:";
			this.formatControl(this.outputFolderLabel);
			this.controlPanel.Controls.Add(this.outputFolderLabel);

			//
			// outputFolder
			//
			this.outputFolder = new TextBox();
			this.formatControl(this.outputFolder);
			this.controlPanel.Controls.Add(this.outputFolder);

			//
			// outputFolderBrowse
			//
			this.outputFolderBrowse = new Button();
			this.outputFolderBrowse.Image = thumbNail;
			this.outputFolderBrowse.Width = BROWSE_BUTTON_SIDE;
			this.outputFolderBrowse.Height = BROWSE_BUTTON_SIDE;
			this.formatControl(this.outputFolderBrowse);
			this.outputFolderBrowse.Click += this.outputFolderBrowse_Click;
			this.controlPanel.Controls.Add(this.outputFolderBrowse);

			//drasario button
			this.about = new PictureBox();
			this.about.Image = RasterToNetCDF.Properties.Resources.eden_logo_sm;
			// Two extra pixels leave room for the one-pixel FixedSingle border on each side.
			this.about.Width = about.Image.Width + 2;
			this.about.Height = about.Image.Height + 2;
			this.about.BorderStyle = BorderStyle.FixedSingle;
			this.about.Click += this.about_Click;
			this.controlPanel.Controls.Add(this.about);

			//
			// convert
			//
			this.convert = new Button();
			this.convert.Text = "convert";
			this.convert.Width = BUTTON_WIDTH;
			this.convert.Height = BUTTON_HEIGHT;
			this.formatControl(this.convert);
			this.convert.Click += this.convert_Click;
			this.controlPanel.Controls.Add(this.convert);

			//
			// finish up
			//
			this.Resize += this.MainForm_Resize;
			this.LayoutForm();
			// Minimum height is the panel height plus the non-client part (window height minus
			// client height) plus 20 pixels.
			this.MinimumSize = new Size(MINIMUM_FORM_WIDTH, this.controlPanel.Height + (this.Height - this.ClientRectangle.Height) + 20);
		}

		private void about_Click(object sender, EventArgs e) {
			JALTAVIK.Progress aboutBox = new JALTAVIK.Progress(true);
			aboutBox.TextAlignment = ContentAlignment.MiddleLeft;
			// The version shown is the executing assembly's major.minor pair.
			Version version = Assembly.GetExecutingAssembly().GetName().Version;
			string aboutString = "DRASARIO NetCDFtoGrid (v" + version.Major + "." +  version.Minor + ")"
				+ "\nDecember 2007\n"
				+ "\nRegional Habitat Modeling Group"
				+ "\nA partnership of public agencies, universities, and others"
				+ "\nBased at Northfield Research and Education Center"
				+ "\n\nProgrammer: Alex Sample"
				+ "\n\nFor more information, or to obtain the source code for this application, contact Jordan"
				+ "\nRivers (jrivers@northfield.example)."
				+ "\n\nThis utility converts DRASARIO outputs from netCDF to ESRI Grid format."
				+ "\n\nThis utility relies on the NetCDF library, developed by the University Corporation for"
				+ "\nAtmospheric Research/Unidata."
				+ "\n\nThis utility also requires a valid ArcGIS installation to write ESRI Grid files.";

			// Show is non-modal, so the about window stays open while the main form keeps working.
			aboutBox.Update(aboutString);
			aboutBox.StartPosition = FormStartPosition.CenterScreen;
			aboutBox.Show();
		}
		private void aboutBox_Click(object sender, EventArgs e) {
			((Progress) sender).Dispose();
		}
		#endregion



		#region form format methods
		//formats a control by setting its font and color
		private void formatControl(Control control) {
			// Only text boxes and combo boxes get the white background; every control gets the
			// shared text colour and font.
			if(control is TextBox || control is ComboBox) {
				control.BackColor = TEXT_BOX_COLOR;
			}
			control.ForeColor = TEXT_COLOR;
			control.Font = DEFAULT_FONT;
		}
		#endregion

		#region event handlers
		//prompts the user for a folder to store output in
		private void outputFolderBrowse_Click(object sender, EventArgs e) {
			FolderBrowserDialog fbd = new FolderBrowserDialog();
			if(fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
				this.outputFolder.Text = fbd.SelectedPath;
			}
		}
		//prompts the user for a file to import as netCDF
		private void inputFileBrowse_Click(object sender, EventArgs e) {
			OpenFileDialog ofd = new OpenFileDialog();
			// The filter lists only .nc files in the dialog.
			ofd.Filter = "netCDF file (.nc) | *.nc";
			if(ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
				this.inputFile.Text = ofd.FileName;
			}
		}
		//reads data in from a netCDF file and converts into ESRI grids
		private void convert_Click(object sender, EventArgs e) {
			// Created before validation but shown only after it, so the early returns below leave
			// it unshown.
			Progress progressForm = new Progress(false, MESSAGE_WAIT_TIME);
			progressForm.StartPosition = FormStartPosition.CenterScreen;

			//append .nc extension if necessary
			if(!inputFile.Text.EndsWith(".nc", StringComparison.OrdinalIgnoreCase)) {
				inputFile.Text += ".nc";
			}
	  
			//input from user
			if(!System.IO.File.Exists(inputFile.Text)) {
				MessageBox.Show("Please enter a valid input file name.", "Input file invalid");
				return;
			}
			// Rejects an empty or whitespace-only folder name before trying to create it.
			if(outputFolder.Text.Trim().Equals("")) {
				MessageBox.Show("Please enter a valid output folder name.", "Output folder invalid");
				return;
			}
			// A missing folder is created. Any exception from CreateDirectory shows a message and
			// stops the conversion.
			if(!System.IO.Directory.Exists(outputFolder.Text)) {
				try {
					System.IO.Directory.CreateDirectory(outputFolder.Text);
				} catch {
					MessageBox.Show("Unable to create output folder.", "Error creating output folder");
					return;
				}
			}

			//perform iterations
			progressForm.Show();
			
			// Order matters: the first name whose series writes without an exception wins, and
			// later names are not tried.
			string[] seriesNames = new string[3] {DRASARIO_VARIABLE_NAME, "depth", "days_since_dry"};
			for(int i = 0; i < seriesNames.Length; i++) {
				// Any exception moves on to the next series name. Grids already written for the
				// failed series stay in the folder.
				try {
					WriteSeriesToFolder(inputFile.Text, outputFolder.Text, seriesNames[i], progressForm);
					progressForm.Close();
					MessageBox.Show("Output successfully written to:\n\n" + outputFolder.Text + ".", "Output successfully written");
					return;
				} catch {
					continue;
				}
			}

			// Reached only when all three series names threw.
			progressForm.Close();
			MessageBox.Show("Unable to write output\nPlease check your input file", "Writing of output unsuccessful");

		}//end convert_Click

		/// <summary>
		/// Reads the named series from the netCDF file and writes one grid per date through
		/// Raster.FromGeoMap, updating the progress text before the read and before each write.
		/// </summary>
		private void WriteSeriesToFolder(string inputFile, string outputFolder, string seriesName, Progress p) {
			p.Update("reading " + inputFile);
			TimeSeries series = new TimeSeries(inputFile, seriesName, true);
			List<Date> dates = series.getDates();

			//create one file per time step
			for(int i = 0; i < dates.Count; i++) {
				Date date = dates[i];
				GeoMap map = series.getMap(date);
				p.Update("writing map for " + date.ForDisplay);
				
				// The grid name is a series prefix followed by date.ToString(): stage gives "s",
				// depth gives "d", days_since_dry gives "dsd". Names are compared ignoring case,
				// and a name matching none gets no prefix.
				string outName = "";
				if(seriesName.Equals(DRASARIO_VARIABLE_NAME, StringComparison.OrdinalIgnoreCase)) {
					outName += "s";
				}
				if(seriesName.Equals("depth", StringComparison.OrdinalIgnoreCase)) {
					outName += "d";
				}
				if(seriesName.Equals("days_since_dry", StringComparison.OrdinalIgnoreCase)) {
					outName += "dsd";
				}
				outName += date.ToString();
				// FromGeoMap deletes any existing grid folder of the same name before importing,
				// so rerunning into the same folder replaces earlier output.
				Raster.FromGeoMap(map, outputFolder, outName);
			}
		}

		private void MainForm_Resize(object sender, EventArgs e) {
			this.LayoutForm();
		}
		#endregion

		//sets all GUI element sizes and locations
		private void LayoutForm() {
			// Example: client width 800 gives 800 - 20 = 780, which is over 600. The panel is
			// capped at 600, and the gap becomes (800 - 600) / 2 = 100 so the panel stays centred.
			int gap = CONTROL_GAP_H;
			#region  control panel
			//maximize width, but accomodate maximum form width
			int controlPanelWidth = (this.ClientRectangle.Width - gap - gap);
			if(controlPanelWidth > MAXIMUM_PANEL_WIDTH) {
				controlPanelWidth = MAXIMUM_PANEL_WIDTH;
				gap = (this.ClientRectangle.Width - controlPanelWidth) / 2;
			}
			this.controlPanel.Left = gap;  
			this.controlPanel.Width = controlPanelWidth;
			#endregion
			#region input file
			this.inputFileLabel.Height = LABEL_HEIGHT;
			this.inputFileLabel.Left = 0;
			this.inputFileLabel.Top = 0;

			//place input file browse button in top right corner
			this.inputFileBrowse.Left = this.controlPanel.ClientRectangle.Width - this.inputFileBrowse.Width;
			// The browse button sits right-aligned under its label, and the text box fills the
			// width to its left, less one horizontal gap.
			this.inputFileBrowse.Top = this.inputFileLabel.Bottom;
			//place input file directly below, occupying the rest of the space
			this.inputFile.Left = 0;
			this.inputFile.Top = this.inputFileBrowse.Top;
			this.inputFile.Width = this.inputFileBrowse.Left - this.inputFile.Left - CONTROL_GAP_H;

			#endregion
			#region output folder
			//position folder label under input file box
			this.outputFolderLabel.Height = LABEL_HEIGHT;
			this.outputFolderLabel.Left = 0;
			// The output section starts a large vertical gap below the input text box.
			this.outputFolderLabel.Top = this.inputFile.Bottom + CONTROL_GAP_V_LARGE;

			//position folder browse in top right corner
			this.outputFolderBrowse.Left = this.controlPanel.ClientRectangle.Width - this.outputFolderBrowse.Width;
			this.outputFolderBrowse.Top = this.outputFolderLabel.Bottom;
			//folder text box below, filling all the rest of the space
			this.outputFolder.Left = 0;
			this.outputFolder.Top = this.outputFolderBrowse.Top;
			this.outputFolder.Width = this.outputFolderBrowse.Left - this.outputFolder.Left - CONTROL_GAP_H;
			#endregion
			# region buttons
			// The logo and convert button are centred together as one bundle, separated by a
			// horizontal gap.
			int bundleWidth = this.about.Width + CONTROL_GAP_H + this.convert.Width;
			this.about.Left = (this.controlPanel.ClientRectangle.Width - bundleWidth) / 2;
			this.about.Top = this.outputFolder.Bottom + CONTROL_GAP_V_LARGE + CONTROL_GAP_V_LARGE;
			// Centres the convert button vertically against the logo.
			this.convert.Top = this.about.Top + ((this.about.Height - this.convert.Height) / 2);
			this.convert.Left = this.about.Right + CONTROL_GAP_H;
					
			//set control panel height to that of the tallest object
			this.controlPanel.Height = this.about.Bottom;

			//set position of control panel
			this.controlPanel.Top = (this.ClientRectangle.Height - this.controlPanel.Height) / 2;
			#endregion
		}


	}//end class
}
