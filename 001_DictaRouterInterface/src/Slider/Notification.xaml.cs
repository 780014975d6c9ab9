/*
 * A popup window stacks coloured notifications near the bottom right of the work area.
 * displayNotification turns a code string into a colour and passes a Notify to AddNotification,
 * which numbers it, positions the window and shows it at once or queues it when MAX_NOTIFICATIONS
 * are already visible. When an item's Grid shrinks to zero height, its Tag id locates the entry to
 * remove, the oldest queued one moves up, and the window hides once none remain. Every move of the
 * window is clamped to the primary screen.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DictaRouterInterface.Slider
{
    public partial class Notification : Window
    {
        public Notifications Notifications = new Notifications();
        /// <summary>
        /// Queue for notifications that arrive while the visible list is full, drained from the
        /// front.
        /// </summary>
        private readonly Notifications buffer = new Notifications();

        private const byte MAX_NOTIFICATIONS = 2;
        private const double topOffset = 20;
        private const double bottomOffset = 150;
        private const double leftOffset = 300;
        /// <summary>
        /// Running counter that supplies each notification's Id and is never reset.
        /// </summary>
        private int count;

        public Notification()
        {
            InitializeComponent();
            NotificationsControl.DataContext = Notifications;
        }
        public void displayNotification(string title, string msg, string code, string icon)
        {
            string imgUrl = "";
            var workingArea = SystemParameters.WorkArea;
            this.Left = workingArea.Right - this.Width;
            this.Top = workingArea.Top - bottomOffset;
            
                imgUrl = "pack://application:,,,/Resources/Images/DNFlow_all-size.ico";


            // A code other than these four adds nothing, though the window has already been moved
            // above.
            if (code == "info")
            {
                AddNotification(new Notify { Title = title, ImageUrl = imgUrl, Message = msg, Colour = "#FF006193" });
            }
            if (code == "warning")
            {
                AddNotification(new Notify { Title = title, ImageUrl = imgUrl, Message = msg, Colour = "#9F6000" });
            }
            if (code == "error")
            {
                AddNotification(new Notify { Title = title, ImageUrl = imgUrl, Message = msg, Colour = "#D04437" });
            }
            if (code == "success")
            {
                AddNotification(new Notify { Title = title, ImageUrl = imgUrl, Message = msg, Colour = "#14892C" });
            }
        }
        public void AddNotification(Notify notification)
        {
            // The Id is the value before the increment, so the first notification gets 0 and count
            // becomes 1.
            notification.Id = count++;
            if (count > 1)
            {
                // With a work area of Bottom 1040 and Width 1920 at Left 0, the window lands at
                // Top 890 and Left 1620.
                Top = SystemParameters.WorkArea.Bottom - bottomOffset;
                Left = SystemParameters.WorkArea.Left + SystemParameters.WorkArea.Width - leftOffset;
            }
            else
            {
                Top = SystemParameters.WorkArea.Bottom - bottomOffset * count;
                Left = SystemParameters.WorkArea.Left + SystemParameters.WorkArea.Width - leftOffset;
            }

            // With two already visible, a third goes to the buffer instead.
            if (Notifications.Count + 1 > MAX_NOTIFICATIONS)
            {
                buffer.Add(notification);
            }
            else
            {
                Notifications.Add(notification);
            }

            if (Notifications.Count > 0 && !this.IsActive)
            {
                this.Show();
            }
        }

        public void RemoveNotification(Notify notification)
        {
            if (Notifications.Contains(notification))
            {
                Notifications.Remove(notification);
            }

            // Promoting buffer[0] keeps waiting notifications in arrival order.
            if (buffer.Count > 0)
            {
                Notifications.Add(buffer[0]);
                buffer.RemoveAt(0);
            }

            if (Notifications.Count < 1)
            {
                this.Hide();
            }
        }

        private void NotificationWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Zero height marks an item whose Grid has collapsed; its Tag holds the Id set in
            // AddNotification, parsed back to find the entry.
            if (e.NewSize.Height == 0)
            {
                var element = sender as Grid;
                RemoveNotification(Notifications.First(n => n.Id == int.Parse(element.Tag.ToString())));
            }
        }

        private void Window_LocationChanged(object sender, EventArgs e)
        {
            SetWindowBoundaries(this);
        }

        private static void SetWindowBoundaries(Window window)
        {
            double screenHeight = SystemParameters.PrimaryScreenHeight;
            double screenWidth = SystemParameters.PrimaryScreenWidth;

            // If the window is positioned to the left or top of the screen
            // then reposition it to fit onto the screen.
            if (window.Left < 0)
            {
                window.Left = 0;
            }
            if (window.Top < 0)
            {
                window.Top = 0;
            }
            // An overflow at the bottom is corrected by bottomOffset, not by the window height.
            if (window.Top + window.Height > screenHeight)
            {
                window.Top = screenHeight - bottomOffset;
            }
            if (window.Left + window.Width > screenWidth)
            {
                window.Left = screenWidth - window.Width;
            }
        }
    }

    /// <summary>
    /// Observable, so the bound control updates as notifications are added or removed.
    /// </summary>
    public class Notifications : ObservableCollection<Notify> { }
}
