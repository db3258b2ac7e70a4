// Stands in for Android's views (Android.Views): the tree that a layout inflates to, keys and menus.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.OS;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public enum Keycode
    {
        Back = 4
    }

    public class View : Java.Lang.Object
    {
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public ViewGroup Parent { get; internal set; }
        public IBinder WindowToken { get { return null; } }
        internal bool ContextMenuRegistered { get; set; }

        public event EventHandler Click;

        public bool IsShown
        {
            get { return Visibility == ViewStates.Visible && (Parent == null || Parent.IsShown); }
        }

        /// <summary>
        /// The color is ignored here, while Android sets it as the view's background.
        /// </summary>
        public void SetBackgroundColor(Color color)
        {
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)Find(id);
        }

        internal virtual View Find(int id)
        {
            return Id == id ? this : null;
        }

        // a click fires only on a shown, enabled view
        public virtual bool PerformClick()
        {
            // Android's PerformClick runs the listener whatever the view's state and returns true
            // only when a listener ran; this stub also returns true when no handler is attached.
            if (!IsShown || !Enabled)
                return false;
            Click?.Invoke(this, EventArgs.Empty);
            return true;
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public int ChildCount { get { return children.Count; } }

        public View GetChildAt(int index)
        {
            return children[index];
        }

        public void AddView(View child)
        {
            child.Parent = this;
            children.Add(child);
        }

        internal override View Find(int id)
        {
            var found = base.Find(id);
            for (int i = 0; found == null && i < children.Count; i++)
                found = children[i].Find(id);
            return found;
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        public View Inflate(int resource, ViewGroup root)
        {
            // The root is ignored here, while Android adds the new view to a non-null root and
            // returns the root.
            return Host.Inflate(resource);
        }
    }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(Keycode keyCode)
        {
            KeyCode = keyCode;
        }

        public Keycode KeyCode { get; }
    }

    public interface IMenuItem
    {
        int ItemId { get; }
    }

    public interface IMenu
    {
        IMenuItem Add(int groupId, int itemId, int order, string title);
    }

    public interface IContextMenu : IMenu
    {
        IContextMenu SetHeaderIcon(int iconRes);
        IContextMenu SetHeaderTitle(string title);
    }

    public interface IContextMenuContextMenuInfo
    {
    }

    public class MenuItem : IMenuItem
    {
        public int ItemId { get; internal set; }
        public string Title { get; internal set; }
    }

    // An options or context menu as the host opened it for an activity.
    public class Menu : IContextMenu
    {
        readonly Activity owner;
        readonly bool options;

        internal Menu(Activity owner, bool options)
        {
            this.owner = owner;
            this.options = options;
        }

        public List<MenuItem> Items { get; } = new List<MenuItem>();
        public string HeaderTitle { get; private set; }

        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new MenuItem { ItemId = itemId, Title = title };
            Items.Add(item);
            return item;
        }

        public IContextMenu SetHeaderIcon(int iconRes)
        {
            return this;
        }

        public IContextMenu SetHeaderTitle(string title)
        {
            HeaderTitle = title;
            return this;
        }

        internal void Choose(MenuItem item)
        {
            if (options)
                owner.OnOptionsItemSelected(item);
            else
                owner.OnContextItemSelected(item);
        }
    }
}
