/*
 * Connects a volume slider and a mute image to one endpoint's volume, writing slider moves to the
 * device and copying outside changes back to the controls.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Flow.Core.Client
{
    /// <summary>
    /// Joins an endpoint to its slider and mute button in the list.
    /// </summary>
    public class EndpointSlider
    {
        public AudioEndpoint endpoint;
        public Slider slider;
        public Image muteImage;
        public Button muteButton;

        public void sliderVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider's double is narrowed to float for the device volume.
            endpoint.epVolume.Volume = (float)e.NewValue;
        }

        public void externalVolume_ValueChanged(object sender, EventArgs e)
        {
            // The update is queued on the slider's dispatcher, so this handler can be called from
            // any thread without touching the controls there.
            slider.Dispatcher.BeginInvoke(new Action(() =>
            {
                slider.Value = endpoint.epVolume.Volume;
                muteImage.DataContext = endpoint.epVolume.Muted;
            }));
        }
    }
}
