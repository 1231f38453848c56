/*
 * Runs a survey popup docked at the bottom right of the work area. It slides in from the right
 * edge and starts a 10-second countdown once it arrives, then slides out and closes. Any of the
 * three choices sends its survey answer, turns ShowSatisfactionSurveyWindow off, saves the config
 * and starts the slide-out at once. Hovering over the window pauses the countdown.
 */
using GoogleAnalysis.Shared;
using ScreenRecorder.Classes;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace ScreenRecorder.ToolsWindows
{
	public partial class SatisfactionSurveyWindow : Window
	{
		/// <summary>
		/// Stays null until the slide-in animation completes, so Stop and the mouse handlers must
		/// allow for that.
		/// </summary>
		private DispatcherTimer timer;

		public SatisfactionSurveyWindow()
		{
			this.InitializeComponent();
			this.SizeChanged += delegate(object o, SizeChangedEventArgs e)
			{
				// The bottom edge is re-pinned to the work area's bottom whenever the height
				// changes, since the height is only known after layout.
				base.Top = SystemParameters.WorkArea.Bottom - base.ActualHeight;
			};
		}

		private void ImgClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// string.Format with no arguments returns the text unchanged.
			AnalysisServices.SendSatisfaction(string.Format("满意度弹窗-关闭", Array.Empty<object>()));
			SettingService.Instance.ShowSatisfactionSurveyWindow = false;
			SettingService.Instance.SaveConfig();
			this.Stop();
		}

		private void ImgGood_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			AnalysisServices.SendSatisfaction(string.Format("{0}-{1}", "录屏", "满意"));
			SettingService.Instance.ShowSatisfactionSurveyWindow = false;
			SettingService.Instance.SaveConfig();
			this.Stop();
		}

		private void ImgBad_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			AnalysisServices.SendSatisfaction(string.Format("{0}-{1}", "录屏", "不满意"));
			SettingService.Instance.ShowSatisfactionSurveyWindow = false;
			SettingService.Instance.SaveConfig();
			this.Stop();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			PowerEase powerEase = new PowerEase();
			powerEase.EasingMode = EasingMode.EaseInOut;
			DoubleAnimation doubleAnimation = new DoubleAnimation();
			// With a work area 1920 wide at x 0 and a window 300 wide, Left goes from 1920, just
			// off screen, to 1620; HoldEnd keeps it at 1620 after the animation.
			doubleAnimation.From = SystemParameters.WorkArea.Width;
			doubleAnimation.To = SystemParameters.WorkArea.Right - base.ActualWidth;
			doubleAnimation.Duration = TimeSpan.FromMilliseconds(300.0);
			doubleAnimation.EasingFunction = powerEase;
			doubleAnimation.FillBehavior = FillBehavior.HoldEnd;
			doubleAnimation.Completed += delegate(object a, EventArgs b)
			{
				// The countdown starts only after the window is fully in view.
				this.StartCloseTimer();
			};
			base.BeginAnimation(Window.LeftProperty, doubleAnimation, HandoffBehavior.Compose);
		}

		private void StartCloseTimer()
		{
			this.timer = new DispatcherTimer();
			this.timer.Interval = TimeSpan.FromSeconds(10.0);
			this.timer.Tick += this.TimerTick;
			this.timer.Start();
		}

		private void TimerTick(object sender, EventArgs e)
		{
			this.Stop();
		}

		private void Stop()
		{
			if (this.timer != null)
			{
				this.timer.Stop();
				// TimerTick is detached so that the timer restart in OnMouseLeave cannot trigger a
				// second close.
				this.timer.Tick -= this.TimerTick;
			}
			PowerEase powerEase = new PowerEase();
			powerEase.EasingMode = EasingMode.EaseInOut;
			DoubleAnimation doubleAnimation = new DoubleAnimation();
			doubleAnimation.From = SystemParameters.WorkArea.Right - base.ActualWidth;
			doubleAnimation.To = SystemParameters.WorkArea.Width;
			doubleAnimation.Duration = TimeSpan.FromMilliseconds(300.0);
			doubleAnimation.EasingFunction = powerEase;
			// FillBehavior.Stop does not matter here because the window closes as soon as the
			// slide-out completes.
			doubleAnimation.FillBehavior = FillBehavior.Stop;
			doubleAnimation.Completed += this.Doubleanimation_Completed;
			base.BeginAnimation(Window.LeftProperty, doubleAnimation, HandoffBehavior.Compose);
		}

		private void Doubleanimation_Completed(object sender, EventArgs e)
		{
			this.Close();
		}

		protected override void OnMouseEnter(MouseEventArgs e)
		{
			base.OnMouseEnter(e);
			// Before the slide-in ends the timer is null and hovering does nothing.
			this.timer?.Stop();
		}

		protected override void OnMouseLeave(MouseEventArgs e)
		{
			base.OnMouseLeave(e);
			// DispatcherTimer.Start counts the full 10 seconds again from the moment the mouse
			// leaves.
			this.timer?.Start();
		}
	}
}
