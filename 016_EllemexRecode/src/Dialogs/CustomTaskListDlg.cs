/*
 * A choice dialog that is generic over the result type. AddTask and AddTaskLocalized put TaskItems
 * into the TaskListVM that serves as DataContext, and every change to that collection rebuilds one
 * button per task. Clicking a button sets SelectedTask, which stores the task's value as Result,
 * and then closes the dialog. The abort button closes without touching Result, so it keeps the
 * default given to the constructor. Derived dialogs can fill txtHeader and show
 * AlternativeContentGrid, which starts collapsed.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Ellemex.Recode.Resources;
using Ellemex.Recode.ViewModels;

namespace Ellemex.Recode.Dialogs
{
    /// <summary>
    /// A dialog that offers a list of tasks; clicking one closes the dialog with its value as
    /// Result. Closing any other way leaves the default result.
    /// </summary>
    public class CustomTaskListDlg<T> : Window
    {
        private readonly T _defaultResult;
        private readonly StackPanel _taskPanel = new StackPanel();
        private readonly Button _abortButton = new Button();
        private ButtonKind _abortButtonKind = ButtonKind.Close;
        private TaskItem _selectedTask;

        protected TextBlock txtHeader = new TextBlock();
        protected Grid AlternativeContentGrid = new Grid();

        public CustomTaskListDlg(T defaultResult)
        {
            _defaultResult = defaultResult;
            // Result starts at the default, so any close that does not go through a task button
            // reports the default.
            Result = defaultResult;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // The main window becomes the owner unless there is no application or this dialog is
            // itself the main window; CenterOwner then centers the dialog over it.
            if (Application.Current != null && Application.Current.MainWindow != this)
            {
                Owner = Application.Current.MainWindow;
            }

            TaskListVM vm = new TaskListVM();
            DataContext = vm;
            // This handler is the only link from Tasks to the buttons, and each change recreates
            // all of them; TaskList casts DataContext, so it must stay a TaskListVM.
            vm.Tasks.CollectionChanged += (s, e) => RebuildTasks();

            txtHeader.TextWrapping = TextWrapping.Wrap;
            // Collapsed until a derived dialog fills and shows it.
            AlternativeContentGrid.Visibility = Visibility.Collapsed;
            _abortButton.Content = StringLoader.Load("idsClose");
            _abortButton.IsCancel = true;
            _abortButton.Click += (s, e) => Close();

            StackPanel root = new StackPanel { Margin = new Thickness(10) };
            root.Children.Add(txtHeader);
            root.Children.Add(AlternativeContentGrid);
            root.Children.Add(_taskPanel);
            root.Children.Add(_abortButton);
            Content = root;
        }

        public T Result { get; private set; }

        protected TaskListVM TaskList
        {
            get { return (TaskListVM)DataContext; }
        }

        public ButtonKind AbortButtonKind
        {
            get { return _abortButtonKind; }
            set
            {
                _abortButtonKind = value;
                // Any value other than Cancel shows the Close caption.
                _abortButton.Content = StringLoader.Load(value == ButtonKind.Cancel ? "idsCancel" : "idsClose");
            }
        }

        /// <summary>
        /// Setting a task takes its value as the result.
        /// </summary>
        public TaskItem SelectedTask
        {
            get { return _selectedTask; }
            set
            {
                _selectedTask = value;
                // AddTask stores a T in Value, so the cast holds for items it created; setting
                // null restores the default result.
                Result = value != null ? (T)value.Value : _defaultResult;
            }
        }

        /// <summary>
        /// Adds a task; index -1 appends.
        /// </summary>
        public void AddTask(T value, string title, string description, BitmapSource icon, int index)
        {
            TaskItem item = new TaskItem { Title = title, Description = description, Icon = icon, Value = value };
            // An index that is negative or beyond Count appends: with 3 tasks, index 5 adds at
            // position 3, while an index of 0 to 3 inserts there.
            if (index < 0 || index > TaskList.Tasks.Count)
            {
                TaskList.Tasks.Add(item);
            }
            else
            {
                TaskList.Tasks.Insert(index, item);
            }
        }

        /// <summary>
        /// Adds a task whose title and description are string keys; the icon is a pack URI.
        /// </summary>
        public void AddTaskLocalized(string titleKey, string descriptionKey, T value, string iconUri, int index)
        {
            BitmapSource icon = null;
            try
            {
                icon = new BitmapImage(new Uri("pack://application:,,," + iconUri));
            }
            catch (Exception)
            {
                // no icon
            }
            AddTask(value, StringLoader.Load(titleKey), StringLoader.Load(descriptionKey), icon, index);
        }

        private void RebuildTasks()
        {
            _taskPanel.Children.Clear();
            // Works on a snapshot of the tasks and clears the panel first, so each rebuild leaves
            // exactly one button per task in collection order.
            foreach (TaskItem task in TaskList.Tasks.ToList())
            {
                // Each button's click handler captures its own task.
                TaskItem current = task;
                Button button = new Button { Content = current.Title, ToolTip = current.Description };
                button.Click += (s, e) =>
                {
                    // Result is set before Close, so it is already in place for any Closing or
                    // Closed handler.
                    SelectedTask = current;
                    Close();
                };
                _taskPanel.Children.Add(button);
            }
        }
    }
}
