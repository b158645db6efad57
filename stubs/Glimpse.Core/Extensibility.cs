// Stand-in for Glimpse.Core (the Glimpse host runtime, not served by NuGet): the extensibility points
// this plug-in implements or calls, and no more.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Glimpse.Core.Extensibility
{
    /// <summary>
    /// A plug-in part that Glimpse sets up once, when the application starts.
    /// </summary>
    public interface IInspector
    {
        /// <summary>
        /// Sets the inspector up.
        /// </summary>
        void Setup(IInspectorContext context);
    }

    /// <summary>
    /// The runtime context handed to <see cref="IInspector.Setup"/>.
    /// </summary>
    public interface IInspectorContext
    {
    }

    /// <summary>
    /// The base of a tab shown in the Glimpse client.
    /// </summary>
    public abstract class TabBase
    {
        /// <summary>
        /// Gets the name shown on the tab.
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Gets the data the tab shows for the request of <paramref name="context"/>.
        /// </summary>
        public abstract object GetData(ITabContext context);
    }

    /// <summary>
    /// A tab or display that chooses the messages kept for it.
    /// </summary>
    public interface ITabSetup
    {
        /// <summary>
        /// Sets the tab up for a request.
        /// </summary>
        void Setup(ITabSetupContext context);
    }

    /// <summary>
    /// The context a tab is set up in: the broker it subscribes to and its own store.
    /// </summary>
    public interface ITabSetupContext
    {
        /// <summary>
        /// Gets the broker the request's messages are published to.
        /// </summary>
        IMessageBroker MessageBroker { get; }

        /// <summary>
        /// Gets the tab's store: the messages kept, under the type they were kept as.
        /// </summary>
        IDictionary<Type, List<object>> TabStore { get; }
    }

    /// <summary>
    /// The context a tab gets its data from.
    /// </summary>
    public interface ITabContext
    {
        /// <summary>
        /// Gets the tab's store: the messages kept, under the type they were kept as.
        /// </summary>
        IDictionary<Type, List<object>> TabStore { get; }
    }

    /// <summary>
    /// Gives the key a tab or resource is known by.
    /// </summary>
    public interface IKey
    {
        /// <summary>
        /// Gets the key.
        /// </summary>
        string Key { get; }
    }

    /// <summary>
    /// Gives the address of a tab's documentation.
    /// </summary>
    public interface IDocumentation
    {
        /// <summary>
        /// Gets the documentation URI.
        /// </summary>
        string DocumentationUri { get; }
    }

    /// <summary>
    /// Gives the layout a tab's data is shown with.
    /// </summary>
    public interface ITabLayout
    {
        /// <summary>
        /// Gets the layout.
        /// </summary>
        object GetLayout();
    }

    /// <summary>
    /// Tells whether the keys of a tab's data are shown as headings.
    /// </summary>
    public interface ILayoutControl
    {
        /// <summary>
        /// Gets whether keys are headings.
        /// </summary>
        bool KeysHeadings { get; }
    }

    /// <summary>
    /// A display whose data is shown in the Glimpse HUD.
    /// </summary>
    public interface IDisplay
    {
        /// <summary>
        /// Gets the display's name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the data the display shows for the request of <paramref name="context"/>.
        /// </summary>
        object GetData(ITabContext context);
    }

    /// <summary>
    /// A client script whose resource is chosen at run time.
    /// </summary>
    public interface IDynamicClientScript
    {
        /// <summary>
        /// Gets where the script is included.
        /// </summary>
        ScriptOrder Order { get; }

        /// <summary>
        /// Gets the name of the resource that serves the script.
        /// </summary>
        string GetResourceName();
    }

    /// <summary>
    /// Where a client script is included.
    /// </summary>
    public enum ScriptOrder
    {
        /// <summary>
        /// After the Glimpse client's own script.
        /// </summary>
        IncludeAfterClientInterfaceScript
    }

    /// <summary>
    /// The context of a request for a resource.
    /// </summary>
    public interface IResourceContext
    {
    }

    /// <summary>
    /// Names a resource embedded in an assembly and the content type it is served as.
    /// </summary>
    public class EmbeddedResourceInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EmbeddedResourceInfo"/> class.
        /// </summary>
        public EmbeddedResourceInfo(Assembly assembly, string resourceName, string contentType)
        {
            Assembly = assembly;
            ResourceName = resourceName;
            ContentType = contentType;
        }

        /// <summary>
        /// Gets the assembly holding the resource.
        /// </summary>
        public Assembly Assembly { get; private set; }

        /// <summary>
        /// Gets the manifest name of the resource.
        /// </summary>
        public string ResourceName { get; private set; }

        /// <summary>
        /// Gets the content type the resource is served as.
        /// </summary>
        public string ContentType { get; private set; }
    }

    /// <summary>
    /// Receives published messages and hands them to their subscribers.
    /// </summary>
    public interface IMessageBroker
    {
        /// <summary>
        /// Hands <paramref name="message"/> to every subscriber of a type it is assignable to.
        /// </summary>
        void Publish<T>(T message);

        /// <summary>
        /// Subscribes <paramref name="action"/> to the messages assignable to <typeparamref name="T"/>.
        /// </summary>
        void Subscribe<T>(Action<T> action);
    }

    /// <summary>
    /// Times what happens within a request.
    /// </summary>
    public interface IExecutionTimer
    {
        /// <summary>
        /// Starts timing: gives the offset from the request's start.
        /// </summary>
        TimeSpan Start();

        /// <summary>
        /// Stops timing what started at <paramref name="offset"/>.
        /// </summary>
        TimerResult Stop(TimeSpan offset);
    }

    /// <summary>
    /// When something happened within a request, and how long it took.
    /// </summary>
    public class TimerResult
    {
        /// <summary>
        /// Gets or sets the offset from the request's start.
        /// </summary>
        public TimeSpan Offset { get; set; }

        /// <summary>
        /// Gets or sets how long it took.
        /// </summary>
        public TimeSpan Duration { get; set; }

        /// <summary>
        /// Gets or sets when it started.
        /// </summary>
        public DateTime StartTime { get; set; }
    }

    /// <summary>
    /// A category of the Glimpse timeline, with its colours.
    /// </summary>
    public class TimelineCategoryItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TimelineCategoryItem"/> class.
        /// </summary>
        public TimelineCategoryItem(string name, string color, string colorHighlight)
        {
            Name = name;
            Color = color;
            ColorHighlight = colorHighlight;
        }

        /// <summary>
        /// Gets the category's name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the category's colour.
        /// </summary>
        public string Color { get; private set; }

        /// <summary>
        /// Gets the category's highlight colour.
        /// </summary>
        public string ColorHighlight { get; private set; }
    }
}
