/*
 * WPF tuning page for GIC that passes user actions to GICModel. Load runs on creation and on every
 * session change: it re-initialises the model, hides the second grid column and binds the trigger
 * points editor to the core parameter. Picking a trigger reveals that column, makes the model
 * build image data for it and plots its noise profile. The buttons load a Macbeth image into that
 * data, compute the noise profile and compare per-channel standard deviations of the last chart
 * row before and after a module simulation, show the image data parameters, or open the
 * SigmaLUTRNR dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ChromatixCommon;
using ChromatixFramework;
using SigmaLUTRNR;

namespace GIC
{
    public partial class GICView : ChromatixView
    {
        #region Data Members

        private GICModel m_model = null;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public GICView()
        {
            InitializeComponent();
        }

        #endregion

        /// <summary>
        /// This method is called from OnCreate and also from the method further down OnSessionChanged
        /// </summary>
        private void Load()
        {
            // Init must run before CoreParameter is read just below.
            m_model = Model as GICModel;
            m_model.Init();
            // The second column stays hidden until a trigger point is clicked.
            Column2.Width = new GridLength(0);

            if (m_model.CoreParameter != null)
            {
                TriggerPointsEditor.Parameter = m_model.CoreParameter;
                TriggerPointsEditor.IsTuningMode = true;
                // Removing before adding keeps exactly one handler attached however many times
                // Load runs.
                TriggerPointsEditor.ButtonClicked -= new TriggerPointsEditor.ParameterEventHandler(TriggerPointsEditor_ButtonClicked);
                TriggerPointsEditor.ButtonClicked += new TriggerPointsEditor.ParameterEventHandler(TriggerPointsEditor_ButtonClicked);
            }


        }

        /// <summary>
        /// Form initialization, called by framework.
        /// </summary>
        public override void OnCreate()
        {
            Load();
        }

        /// <summary>
        /// Session connected event, called by framework.
        /// </summary>
        /// <param name="session">Session</param>
        public override void OnSessionChanged(ISessionService session)
        {
            Load();
        }


        /// <summary>
        /// Trigger point clicked event, called by framework.
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="p">Trigger parameter</param>
        private void TriggerPointsEditor_ButtonClicked(object sender, Parameter p)
        {
            if (p != null)
            {
                Column2.Width = GridLength.Auto;
                m_model.SetCurrentTriggerParameter(p);
                LoadTriggerData();
            }
        }


        /// <summary>
        /// Routines to populate UI with model variables.
        /// </summary>
        private void LoadTriggerData()
        {

            chartNoise.ClearLines();
            // Works only after a trigger was chosen, since GICImageData is built by
            // SetCurrentTriggerParameter.
            chartNoise.AddLine(LineType.Solid, (QCColor)QCColors.MediumBlue, (QCColor)QCColors.White, "Noise Profile", MarkerType.Circle, 0)
              .AddPoints(null, null, m_model.GICImageData.GetNoiseProfileParameter());

        }


        /// <summary>
        /// Button clicked event, called by framework.
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        private void buttonLoadImage_Click(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Wait;
            // Loads a Macbeth-type image for the selected trigger as 14-bit Bayer data; a null
            // result leaves the model unchanged.
            ChromatixImage image = Service.ISP.loadImage(Module, ImageFileFormat.QrawDates,
                                  ImageType.Macbeth, m_model.SelectedTriggerParameter, true, true, false, ImageDataFormat.Bayer14PLAIN16_LE);
            if (image != null)
            {
                // SetImage needs a selected trigger; without one the model's image data is still
                // null.
                m_model.SetImage(image);
                Service.ShowImage(Module, image, ImageMarkerType.Macbeth, true);
            }
            this.Cursor = null;
        }

        /// <summary>
        /// Button clicked event, called by framework.
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        private void buttonCalculate_Click(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Wait;
            if (m_model.CalculateNoiseProfileForImage())
            {
                LoadTriggerData();
                // Simulates the module on the loaded image with the selected trigger. A null
                // output ends the handler after the noise chart has already been refreshed.
                ChromatixImage outputImage = (m_model.Module as GICBlock).SetupAndRunSimulation(m_model.GICImageData.Image, m_model.SelectedTriggerParameter, false);
               

                if(null==outputImage)
                {
                    this.Cursor = null;
                    return;
                }

                double[,] meanInput;
                double[,] stdDevInput;
                // Return values are ignored; a failed call leaves all-zero arrays, which the chart
                // then shows as zeros.
                GICModel.CalculateMeanAndStdDevWithWB(m_model.GICImageData.Image, out meanInput, out stdDevInput);
                double[,] meanOutput;
                double[,] stdDevOutput;
                GICModel.CalculateMeanAndStdDevWithWB(outputImage, out meanOutput, out stdDevOutput);

                float[] varianceSqrtRi = new float[6];
                float[] varianceSqrtGi = new float[6];
                float[] varianceSqrtBi = new float[6];

                float[] varianceSqrtR = new float[6];
                float[] varianceSqrtG = new float[6];
                float[] varianceSqrtB = new float[6];


                // Rows 18 to 23 are the last chart row (patch indices 3 * 6 + column). Green
                // averages the Gr and Gb columns, e.g. 2.0 and 3.0 give 2.5; all six arrays hold
                // standard deviations.
                for(int i=0;i<6;i++){
                    varianceSqrtRi[i] =  (float)stdDevInput[18+i,0];
                    varianceSqrtGi[i] = (float)(stdDevInput[18 + i, 1] + stdDevInput[18 + i, 2]) / 2;
                    varianceSqrtBi[i] = (float)stdDevInput[18 + i, 3];

                    varianceSqrtR[i] = (float)stdDevOutput[18 + i, 0];
                    varianceSqrtG[i] = (float)(stdDevOutput[18 + i, 1] + stdDevOutput[18 + i, 2]) / 2;
                    varianceSqrtB[i] = (float)stdDevOutput[18 + i, 3];
                
                
                }


                // Six lines, before and after for each of R, G and B, replace whatever the chart
                // showed.
                chartSD.ClearLines();
                chartSD.AddLine(LineType.Solid, (QCColor)QCColors.OrangeRed, (QCColor)QCColors.White, "Red Before", MarkerType.Cross, 2)
                 .AddPoints(null, varianceSqrtRi);

                chartSD.AddLine(LineType.Solid, (QCColor)QCColors.SeaGreen, (QCColor)QCColors.White, "Green Before", MarkerType.Cross, 2)
                 .AddPoints(null, varianceSqrtGi);

                chartSD.AddLine(LineType.Solid, (QCColor)QCColors.MediumBlue, (QCColor)QCColors.White, "Blue Before", MarkerType.Cross, 2)
                 .AddPoints(null, varianceSqrtBi);

                chartSD.AddLine(LineType.Solid, (QCColor)QCColors.Red, (QCColor)QCColors.White, "Red After", MarkerType.Cross, 2)
                 .AddPoints(null, varianceSqrtR);

                chartSD.AddLine(LineType.Solid, (QCColor)QCColors.LimeGreen, (QCColor)QCColors.White, "Green After", MarkerType.Cross, 2)
                 .AddPoints(null, varianceSqrtG);

                chartSD.AddLine(LineType.Solid, (QCColor)QCColors.Blue, (QCColor)QCColors.White, "Blue After", MarkerType.Cross, 2)
                 .AddPoints(null, varianceSqrtB);



                this.Cursor = null;
            }
            else
            {
                this.Cursor = null;
                // Shown when no trigger is selected or the noise profile calculation fails.
                MessageBox.Show("fail");
            }
        }

        /// <summary>
        /// Button clicked event, called by framework.
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        private void buttonShowData_Click(object sender, RoutedEventArgs e)
        {
            if (m_model.GICImageData != null)
            {
                // Opens a separate 400 by 600 window listing the current image data's parameter
                // tree.
                Window form = new Window();
                ParameterTreeDataGrid view = new ParameterTreeDataGrid();
                view.Parameters = new Parameter[] { m_model.GICImageData.GetParameter() };
                form.Content = view;
                form.Width = 400;
                form.Height = 600;
                form.Show();
            }

        }

        private void buttonSigmaLUT_Click(object sender, RoutedEventArgs e)
        {
            if ((m_model != null) && (m_model.GICImageData != null))
            {
                GICBlock module = m_model.Module as GICBlock;    
                // Opens the SigmaLUTRNR dialog with the session sensor data, the image data radii
                // and their count, the module and the selected trigger.
                SigmaLUTRNR.SigmaLUTRNRView sigmaLUTForm = new SigmaLUTRNR.SigmaLUTRNRView( Service.Session.SensorData, true, m_model.GICImageData.GetRadii(), m_model.GICImageData.GetRadiiCount() , module, m_model.SelectedTriggerParameter, true);
                sigmaLUTForm.Show();
            }
   
        }

    }

}
