/*
 * Walks up WPF element trees to find a parent of a given type that passes a test, and gets the
 * native window handle behind an element. The simpler overloads all funnel into the three-argument
 * search.
 */
namespace Ellemex.Library.Extensions {

	using System;
	using System.Diagnostics;
	using System.Windows;
	using System.Windows.Interop;
	using System.Windows.Media;

	public static class DependencyObjectExtensions {
		public static T TryFindAncestor<T>(this DependencyObject item)
			where T : DependencyObject {
			return item.TryFindAncestor<T>(x => true);
		
		}
		public static T TryFindAncestor<T>(this DependencyObject item, Predicate<T> match)
			where T : DependencyObject {
			return item.TryFindAncestor(null, match);
		
		}
		public static T TryFindAncestor<T>(this DependencyObject item, DependencyObject commonAncestor, Predicate<T> match)
			where T : DependencyObject {
			if(match == null) {
				throw new ArgumentNullException(nameof(match));
			}

			// The starting item is never tested itself. Visuals step up the visual tree and other
			// objects up the logical tree, so the walk can cross between the two.
			while(item != null) {
				if(item is Visual)
					item = VisualTreeHelper.GetParent(item);
				else
					item = LogicalTreeHelper.GetParent(item);

				// Reaching commonAncestor returns null, so that bound is never returned.
				if(item == commonAncestor)
					return null;

				var ancestor = item as T;
				if(ancestor != null && match(ancestor)) {
					return ancestor;
				}
			}
			return null;
		}
		public static T TryFindSelfOrAncestor<T>(this DependencyObject item)
			where T : DependencyObject {

			var element = item as T;
			if(element != null) {
				return element;
			}

			return item.TryFindAncestor<T>();
		}
		/// <summary>
		/// Returns IntPtr.Zero for a null element, or when it has no HwndSource.
		/// </summary>
		public static IntPtr GetHandle(this DependencyObject window) {
			if(window != null) {
				var source = PresentationSource.FromDependencyObject(window) as HwndSource;
				if (source != null) {
					return source.Handle;
				}
			  
				Trace.Fail("unable to get window handle");
			}
			else {
				Trace.TraceWarning("calling GetHandle() extension method on null window");
			}

			return IntPtr.Zero;
		}
	}
}
