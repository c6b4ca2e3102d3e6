/*
 * A small WPF window with one power button that, while switched on, asks Windows to keep both the
 * system and the display awake through SetThreadExecutionState. Main refuses to start a second
 * copy, builds the window from the embedded XAML string, stores its named elements in static
 * fields, attaches mouse and keyboard handlers and then runs the application. Both toggle paths
 * (releasing the power button, and pressing Space or Return) call SetState, which updates isOn,
 * the execution-state request, the topmost flag and the visuals together. While the state is on, a
 * 45-second timer repeats the request, and closing the window clears it.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml;
using Path = System.Windows.Shapes.Path;

internal static class StayAwakeApp
{
    // Keeps the PC awake and screen on while true (standard Windows API).
    [DllImport("kernel32.dll", EntryPoint = "SetThreadExecutionState", SetLastError = true)]
    private static extern uint SetThreadExecutionState(uint esFlags);
    /// <summary>
    /// ES_CONTINUOUS makes the request last until the next call instead of being a single reset;
    /// combined with the other flags it holds them, and passed alone it clears them.
    /// </summary>
    private const uint ES_CONTINUOUS = 0x80000000;
    private const uint ES_SYSTEM_REQUIRED = 0x1;
    private const uint ES_DISPLAY_REQUIRED = 0x2;

    /// <summary>
    /// Parsed at runtime by Main, so each x:Name here must match a FindName string there; a renamed
    /// element leaves its field null and throws only when first used.
    /// </summary>
    private const string Xaml = @"
<Window xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
        xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'
        Title='Stay Awake' Height='516' Width='372'
        WindowStyle='None' AllowsTransparency='True' Background='Transparent'
        ResizeMode='NoResize' WindowStartupLocation='CenterScreen'
        FontFamily='Segoe UI' TextOptions.TextFormattingMode='Ideal'>
  <Border x:Name='Root' Margin='14' CornerRadius='20' BorderThickness='1' BorderBrush='#1EFFFFFF'>
    <Border.Background>
      <LinearGradientBrush StartPoint='0,0' EndPoint='0.9,1'>
        <GradientStop Color='#12141A' Offset='0'/>
        <GradientStop Color='#191D26' Offset='1'/>
      </LinearGradientBrush>
    </Border.Background>
    <Border.Effect>
      <DropShadowEffect Color='#000000' BlurRadius='26' ShadowDepth='7' Opacity='0.6'/>
    </Border.Effect>

    <Grid>
      <Grid.RowDefinitions>
        <RowDefinition Height='48'/>
        <RowDefinition Height='*'/>
        <RowDefinition Height='Auto'/>
      </Grid.RowDefinitions>

      <Grid x:Name='TitleBar' Grid.Row='0' Background='Transparent'>
        <TextBlock Text='STAY AWAKE' Margin='20,0,0,0' VerticalAlignment='Center'
                   FontSize='11' FontWeight='SemiBold' Foreground='#7C8698'/>
        <StackPanel Orientation='Horizontal' HorizontalAlignment='Right' Margin='0,0,10,0'
                    VerticalAlignment='Center'>
          <Border x:Name='MinBtn' Width='34' Height='28' CornerRadius='8' Background='Transparent' Cursor='Hand'>
            <Path Data='M0,0 L11,0' Stroke='#9AA4B6' StrokeThickness='1.3'
                  HorizontalAlignment='Center' VerticalAlignment='Center'/>
          </Border>
          <Border x:Name='CloseBtn' Width='34' Height='28' CornerRadius='8' Background='Transparent' Cursor='Hand'>
            <Path Data='M0,0 L10,10 M10,0 L0,10' Stroke='#9AA4B6' StrokeThickness='1.3'
                  HorizontalAlignment='Center' VerticalAlignment='Center'/>
          </Border>
        </StackPanel>
      </Grid>

      <StackPanel Grid.Row='1' VerticalAlignment='Center' HorizontalAlignment='Center'>
        <Grid x:Name='PowerBtn' Width='196' Height='196' Background='Transparent' Cursor='Hand'
              RenderTransformOrigin='0.5,0.5'>
          <Grid.RenderTransform>
            <ScaleTransform x:Name='BtnScale' ScaleX='1' ScaleY='1'/>
          </Grid.RenderTransform>

          <Ellipse x:Name='Halo' Width='196' Height='196' StrokeThickness='1' Stroke='#16FFFFFF'/>
          <Ellipse x:Name='Ring' Width='172' Height='172' StrokeThickness='1.2' Stroke='#2C3341'/>
          <Ellipse x:Name='Core' Width='152' Height='152' Fill='#1A1E28'>
            <Ellipse.Effect>
              <DropShadowEffect x:Name='CoreGlow' Color='#10B981' BlurRadius='0' ShadowDepth='0' Opacity='0'/>
            </Ellipse.Effect>
          </Ellipse>

          <!-- Canvas gives the glyph a fixed 24x24 box; the geometry is drawn so its
               stroked bounds are symmetric about (12,12), i.e. the box centre. -->
          <Viewbox Width='76' Height='76' HorizontalAlignment='Center' VerticalAlignment='Center'>
            <Canvas Width='24' Height='24'>
              <Path x:Name='Glyph'
                    Data='M 12,4.3 L 12,13.2 M 7.05,7.75 A 7,7 0 1 0 16.95,7.75'
                    Stroke='#79839A' StrokeThickness='1.9'
                    StrokeStartLineCap='Round' StrokeEndLineCap='Round'/>
            </Canvas>
          </Viewbox>
        </Grid>

        <TextBlock x:Name='StatusText' Text='OFF' HorizontalAlignment='Center' Margin='0,34,0,0'
                   FontSize='27' FontWeight='SemiBold' Foreground='#6B7488'/>
        <TextBlock x:Name='SubText' Text='Your screen can sleep normally' HorizontalAlignment='Center'
                   Margin='0,7,0,0' FontSize='12.5' Foreground='#616B7E'/>
      </StackPanel>

      <TextBlock Grid.Row='2' Text='Click the button or press Space' HorizontalAlignment='Center'
                 Margin='0,0,0,20' FontSize='10.5' Foreground='#464F60'/>
    </Grid>
  </Border>
</Window>";

    /// <summary>
    /// Assigned once in Main before any handler can run, then shared by SetState and AnimateScale.
    /// </summary>
    private static Window win;
    /// <summary>
    /// The state last passed to SetState; the toggle handlers negate it to get the next state.
    /// </summary>
    private static bool isOn;
    private static Ellipse ring, core;
    private static Path glyph;
    private static TextBlock statusText, subText;
    private static DropShadowEffect coreGlow;
    private static ScaleTransform btnScale;

    /// <summary>
    /// Builds a new brush from a hex string on each call, with an optional leading alpha byte
    /// ("#18FFFFFF" is a translucent white); an unparsable string throws.
    /// </summary>
    private static Brush B(string hex)
    {
        return (Brush)new BrushConverter().ConvertFromString(hex);
    }

    private static void SetState(bool on)
    {
        isOn = on;
        // Keeps the window above other windows only while awake mode is on.
        win.Topmost = on;
        if (on)
        {
            SetThreadExecutionState(ES_CONTINUOUS | ES_SYSTEM_REQUIRED | ES_DISPLAY_REQUIRED);
            var fill = new LinearGradientBrush();
            fill.StartPoint = new Point(0, 0);
            fill.EndPoint = new Point(1, 1);
            // GradientStop takes a Color rather than a Brush, so ColorConverter is used here
            // instead of B.
            fill.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#2DE2A8"), 0));
            fill.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#0EA5A5"), 1));
            core.Fill = fill;
            ring.Stroke = B("#2FBE93");
            glyph.Stroke = B("#04211A");
            // A zero blur and zero opacity in the off branch hide the glow completely; these
            // values switch it on.
            coreGlow.BlurRadius = 62;
            coreGlow.Opacity = 0.9;
            statusText.Text = "ON";
            statusText.Foreground = B("#3BE3AE");
            subText.Text = "Screen and sleep are blocked";
        }
        else
        {
            // ES_CONTINUOUS with no other flags drops the earlier request, so normal sleep and
            // screen timeouts apply again.
            SetThreadExecutionState(ES_CONTINUOUS);
            core.Fill = B("#1A1E28");
            ring.Stroke = B("#2C3341");
            glyph.Stroke = B("#79839A");
            coreGlow.BlurRadius = 0;
            coreGlow.Opacity = 0;
            statusText.Text = "OFF";
            statusText.Foreground = B("#6B7488");
            subText.Text = "Your screen can sleep normally";
        }
    }

    [STAThread]
    private static void Main()
    {
        // Set as the first step of Main, so the switch is already in place when the window is
        // created.
        AppContext.SetSwitch("Switch.System.Windows.DoNotScaleForDpiChanges", false);

        // Single instance: if already running, do nothing.
        bool created;
        // Local\ limits the name to the current session; created is false when another instance
        // already owns it, and the using block holds the mutex until app.Run returns.
        using (var mutex = new Mutex(true, @"Local\StayAwakeApp", out created))
        {
            // A second launch exits silently without showing a window.
            if (!created) return;

            using (var rd = new XmlTextReader(new StringReader(Xaml)))
                win = (Window)System.Windows.Markup.XamlReader.Load(rd);

            var titleBar = (Grid)win.FindName("TitleBar");
            var minBtn = (Border)win.FindName("MinBtn");
            var closeBtn = (Border)win.FindName("CloseBtn");
            var powerBtn = (Grid)win.FindName("PowerBtn");
            ring = (Ellipse)win.FindName("Ring");
            core = (Ellipse)win.FindName("Core");
            coreGlow = (DropShadowEffect)win.FindName("CoreGlow");
            glyph = (Path)win.FindName("Glyph");
            statusText = (TextBlock)win.FindName("StatusText");
            subText = (TextBlock)win.FindName("SubText");
            btnScale = (ScaleTransform)win.FindName("BtnScale");

            // Title bar actions
            titleBar.MouseLeftButtonDown += (s, e) => win.DragMove();
            // Hover tint only; the minimize action happens on button release.
            minBtn.MouseEnter += (s, e) => minBtn.Background = B("#18FFFFFF");
            minBtn.MouseLeave += (s, e) => minBtn.Background = Brushes.Transparent;
            // Marking the press handled stops it from bubbling to the TitleBar handler, whose
            // DragMove would otherwise take over the mouse and the release would never arrive.
            minBtn.MouseLeftButtonDown += (s, e) => { e.Handled = true; };
            minBtn.MouseLeftButtonUp += (s, e) => { e.Handled = true; win.WindowState = WindowState.Minimized; };
            closeBtn.MouseEnter += (s, e) => closeBtn.Background = B("#E0374B");
            closeBtn.MouseLeave += (s, e) => closeBtn.Background = Brushes.Transparent;
            closeBtn.MouseLeftButtonDown += (s, e) => { e.Handled = true; };
            // Closing raises win.Closed, which clears the execution state before the app exits.
            closeBtn.MouseLeftButtonUp += (s, e) => { e.Handled = true; win.Close(); };

            // Power button micro-interactions + toggle on release
            powerBtn.MouseEnter += (s, e) => AnimateScale(1.035);
            powerBtn.MouseLeave += (s, e) => AnimateScale(1.0);
            powerBtn.MouseLeftButtonDown += (s, e) => AnimateScale(0.96);
            // The toggle runs on release, so a press on the button that is released elsewhere
            // changes nothing.
            powerBtn.MouseLeftButtonUp += (s, e) => { AnimateScale(1.035); SetState(!isOn); };

            win.KeyDown += (s, e) =>
            {
                // Escape minimizes rather than closes, so awake mode stays active.
                if (e.Key == Key.Space || e.Key == Key.Return) SetState(!isOn);
                else if (e.Key == Key.Escape) win.WindowState = WindowState.Minimized;
            };

            // Refresh the execution state while on, so it never lapses.
            var timer = new DispatcherTimer();
            // The repeat is harmless when nothing has changed; the tick sends the request only
            // while isOn is true, so an off state is never overridden.
            timer.Interval = TimeSpan.FromSeconds(45);
            timer.Tick += (s, e) => { if (isOn) SetThreadExecutionState(ES_CONTINUOUS | ES_SYSTEM_REQUIRED | ES_DISPLAY_REQUIRED); };
            timer.Start();

            // Stops the timer so no tick can send the request again after the release.
            win.Closed += (s, e) => { timer.Stop(); SetThreadExecutionState(ES_CONTINUOUS); };

            // Sends an explicit clear at startup and sets the visuals to the same values the XAML
            // defines.
            SetState(false);
            // Run shows the window and runs the message loop until the window closes; after that
            // the mutex is disposed and released.
            var app = new Application();
            app.Run(win);
        }
    }

    /// <summary>
    /// The animation has no From value, so it starts from the current, possibly still animating,
    /// scale; BeginAnimation replaces any running animation, which lets quick hover and press
    /// changes blend without jumps. The same 130 ms eased animation is applied to both axes so the
    /// button scales evenly.
    /// </summary>
    private static void AnimateScale(double to)
    {
        var anim = new DoubleAnimation(to, TimeSpan.FromMilliseconds(130));
        anim.EasingFunction = new CubicEase();
        btnScale.BeginAnimation(ScaleTransform.ScaleXProperty, anim);
        btnScale.BeginAnimation(ScaleTransform.ScaleYProperty, anim);
    }
}
