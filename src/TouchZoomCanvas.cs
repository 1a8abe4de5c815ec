/*
 * Turns two-finger WPF manipulation gestures on an element into zoom and center updates. Init
 * subscribes four manipulation events and Shutdown removes them; each handler forwards to an On*
 * method. Starting resets the per-gesture state. Delta throttles the input, damps it and can lock
 * the pinch direction, then assigns a ZoomAndCenter to ZoomWithCenter. Completed sends a final
 * value marked Completed and clears the gesture data. The derived class sends zoom to a
 * PageScrollZoom instead of the zoom view model.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using MSAppNS.Utils;
using Spreadsheet.ViewModels;

namespace Spreadsheet
{
    public class TouchZoomCanvas
    {
        private FrameworkElement _element;

        public TouchZoomCanvas(FrameworkElement element)
        {
            // A null element leaves the canvas unsubscribed until Init is called again with a real
            // element.
            this.Init(element);
        }

        public void Init(FrameworkElement element)
        {
            // The field is stored even when it is null. Shutdown dereferences it without a check,
            // so it expects a prior Init with a non-null element.
            _element = element;
            if (element != null)
            {
                // WPF raises manipulation events only on elements with this flag set.
                _element.IsManipulationEnabled = true;
                _element.ManipulationDelta += Canvas_ManipulationDelta;
                _element.ManipulationStarting += Canvas_ManipulationStarting;
                _element.ManipulationInertiaStarting += Canvas_ManipulationInertiaStarting;
                _element.ManipulationCompleted += Canvas_ManipulationCompleted;
            }
        }

        /// <summary>
        /// Removing the handlers stops the element's events from keeping this object reachable and
        /// ends gesture handling.
        /// </summary>
        public void Shutdown()
        {
            _element.ManipulationDelta -= Canvas_ManipulationDelta;
            _element.ManipulationStarting -= Canvas_ManipulationStarting;
            _element.ManipulationInertiaStarting -= Canvas_ManipulationInertiaStarting;
            _element.ManipulationCompleted -= Canvas_ManipulationCompleted;
            _element = null;
        }

        /// <summary>
        /// Carries one zoom step. Started marks an ongoing pinch and Completed marks its end. The
        /// base setter reads only the flags and Zoom.
        /// </summary>
        public struct ZoomAndCenter
        {
            public bool Started;
            public bool Completed;
            public double Zoom;
            public Point Center;
            public Point StartCenter;
        }

        public virtual ZoomAndCenter ZoomWithCenter
        {
            get
            {
                // Only Zoom reflects current state here; the flags are fixed and the centers stay
                // at their defaults.
                return new ZoomAndCenter
                {
                    Started = false,
                    Completed = true,
                    Zoom = ViewModelsFactory.ZoomViewModel.Zoom
                };
            }
            set
            {
                // Started wins over Completed. A value with both false, as sent for a pan-only
                // step, leaves the finger handles as they were.
                if (value.Started)
                {
                    ViewModelsFactory.SelectionViewModel.HideFingerHandlesTemporary(true);
                }
                else if (value.Completed)
                {
                    ViewModelsFactory.SelectionViewModel.HideFingerHandlesTemporary(false);
                }

                ViewModelsFactory.ZoomViewModel.Zoom = value.Zoom;
            }
        }

        /// <summary>
        /// Created on the first qualifying two-finger delta and cleared on completion or on the
        /// next start. Non-null is what the one-finger, zero-finger, inertia and completion paths
        /// use to tell that a zoom gesture is active.
        /// </summary>
        internal class TouchManipulationData
        {
            public Point PreviousManipulationOrigin;
            public Point ManipulationOrigin;
            public double OriginalZoom;
        }
        /// <summary>
        /// Minimum gap in milliseconds between lastTickTime and a processed two-finger delta.
        /// Deltas arriving sooner are dropped, apart from being marked handled.
        /// </summary>
        readonly int Sensitiveness = 40;
        /// <summary>
        /// Starts with no locked direction and a threshold of 1, which is the scale factor for no
        /// change.
        /// </summary>
        TouchPredictionParameters touchPredictionParameters = new TouchPredictionParameters()
        {
            ZoomDirectionDetected = false,
            ZoomIncreaseDetected = true,
            ScaleCumulativeThreshold = 1,
        };
        private TouchManipulationData touchManipulationData;
        int lastTickTime;

        /// <summary>
        /// Once ZoomDirectionDetected is set, the cumulative scale may only move in the
        /// ZoomIncreaseDetected direction, and ScaleCumulativeThreshold holds the furthest value
        /// reached so far.
        /// </summary>
        internal struct TouchPredictionParameters
        {
            public bool ZoomDirectionDetected;
            public bool ZoomIncreaseDetected;
            public double ScaleCumulativeThreshold;
        }

        private void OnManipulationStarting(ManipulationStartingEventArgs e)
        {
            // All modes allow scale and translation. Using the element as container puts origins
            // and translations in its coordinates.
            e.Mode = ManipulationModes.All;
            e.ManipulationContainer = _element;
            touchManipulationData = null;
            touchPredictionParameters.ZoomDirectionDetected = false;
            // ZoomIncreaseDetected is not reset, because it is only read while a direction is
            // locked again.
            touchPredictionParameters.ScaleCumulativeThreshold = 1;
        }

        private void OnManipulationDelta(ManipulationDeltaEventArgs e)
        {
            if (e.Manipulators.Count() == 2)
            {
                if (e.IsInertial)
                {
                    // Ends the inertia of a two-finger gesture at once, so the zoom does not keep
                    // drifting after the fingers lift.
                    e.Complete();
                    e.Handled = true;
                    return;
                }

                if (Manipulation.IsManipulationActive(_element))
                {
                    Manipulation.SetManipulationMode(_element, ManipulationModes.All);
                }
                e.Handled = true;

                int tickTime = Environment.TickCount;

                if ((tickTime - lastTickTime) < Sensitiveness)
                    return;

                // scale is this delta's factor alone. The square root damps the cumulative factor:
                // spreading the fingers to 4x yields 2x zoom.
                double scale = e.DeltaManipulation.Scale.X;
                double scaleCumulative = Math.Sqrt(e.CumulativeManipulation.Scale.X);

                // The zoom path runs when the locked direction agrees with this delta, or when
                // nothing is locked and the delta has any scale or translation. All other deltas
                // go to the pan-only path below.
                if (((touchPredictionParameters.ZoomDirectionDetected) && ((touchPredictionParameters.ZoomIncreaseDetected && (scale > 1)) || (!touchPredictionParameters.ZoomIncreaseDetected && (scale < 1))))
                    || (!touchPredictionParameters.ZoomDirectionDetected && !(scale == 1 && e.DeltaManipulation.Translation.Length == 0)))
                {
                    ZoomAndCenter result = new ZoomAndCenter()
                    {
                        Started = true,
                        Completed = false,
                        Zoom = ZoomWithCenter.Zoom,
                    };
                    if (touchManipulationData != null)
                    {
                        if (touchPredictionParameters.ZoomDirectionDetected)
                        {
                            if (touchPredictionParameters.ZoomIncreaseDetected)
                            {
                                // While locked to zoom-in, a cumulative value below the threshold
                                // is raised to it, and a higher one moves the threshold up. For
                                // example, lock at 1.2, then 1.1 stays 1.2, then 1.3 sets the
                                // threshold to 1.3. The zoom-out branch mirrors this.
                                if (scaleCumulative < touchPredictionParameters.ScaleCumulativeThreshold)
                                    scaleCumulative = touchPredictionParameters.ScaleCumulativeThreshold;
                                else
                                    touchPredictionParameters.ScaleCumulativeThreshold = scaleCumulative;
                            }
                            else
                            {
                                if (scaleCumulative > touchPredictionParameters.ScaleCumulativeThreshold)
                                    scaleCumulative = touchPredictionParameters.ScaleCumulativeThreshold;
                                else
                                    touchPredictionParameters.ScaleCumulativeThreshold = scaleCumulative;
                            }
                            // Refreshing the tick on each agreeing step keeps the 300 ms release
                            // check below from dropping the lock mid-pinch.
                            lastTickTime = tickTime;
                        }

                        // A direction locks only on a real scale change arriving more than 150 ms
                        // after lastTickTime. The cumulative value at that moment becomes the
                        // threshold.
                        if (!touchPredictionParameters.ZoomDirectionDetected && scale != 1 && (tickTime - lastTickTime) > 150)
                        {
                            touchPredictionParameters.ZoomDirectionDetected = true;
                            touchPredictionParameters.ZoomIncreaseDetected = scale > 1 ? true : false;
                            touchPredictionParameters.ScaleCumulativeThreshold = scaleCumulative;
                            lastTickTime = tickTime;
                        }

                        // The zoom is always relative to the gesture's starting zoom; for example,
                        // 100 with a cumulative 1.5 gives 150.
                        result.Zoom = touchManipulationData.OriginalZoom * scaleCumulative;
                        // The center is the first origin plus the total translation. StartCenter
                        // is the previous center, so each result spans one step.
                        var position = touchManipulationData.ManipulationOrigin + (e.CumulativeManipulation.Translation);
                        result.StartCenter = touchManipulationData.PreviousManipulationOrigin;
                        result.Center = position;
                        touchManipulationData.PreviousManipulationOrigin = result.Center;
                    }
                    else
                    {
                        // The first step captures the starting zoom and origin and applies only
                        // this delta's scale, since no cumulative baseline exists yet.
                        touchManipulationData = new TouchManipulationData();
                        lastTickTime = tickTime;
                        touchManipulationData.OriginalZoom = ZoomWithCenter.Zoom;
                        result.Zoom = ZoomWithCenter.Zoom * scale;
                        result.StartCenter = e.ManipulationOrigin;
                        var position = e.ManipulationOrigin + e.DeltaManipulation.Translation;
                        result.Center = position;
                        touchManipulationData.PreviousManipulationOrigin = position;
                        touchManipulationData.ManipulationOrigin = result.StartCenter;
                    }
                    // Going through the property lets an override redirect the value. In the base,
                    // Started hides the finger handles.
                    ZoomWithCenter = result;
                    return;
                }

                e.Handled = true;
                // A lock left idle for more than 300 ms is released, so the pinch can change
                // direction.
                if (touchPredictionParameters.ZoomDirectionDetected && (tickTime - lastTickTime) > 300)
                {
                    touchPredictionParameters.ZoomDirectionDetected = false;
                    lastTickTime = tickTime;
                }

                // Pans the center at the unchanged zoom. Both flags are false, so the handles are
                // left alone.
                if (e.DeltaManipulation.Translation.Length != 0 && touchManipulationData != null)
                {
                    ZoomAndCenter result = new ZoomAndCenter();
                    result.Zoom = ZoomWithCenter.Zoom;
                    var position = touchManipulationData.ManipulationOrigin + (e.CumulativeManipulation.Translation);
                    result.StartCenter = touchManipulationData.PreviousManipulationOrigin;
                    result.Center = position;
                    touchManipulationData.PreviousManipulationOrigin = result.Center;
                    ZoomWithCenter = result;
                }
            }
            else if (e.Manipulators.Count() == 1 && touchManipulationData != null)
            {
                // After one finger lifts during an active zoom, the remaining finger's deltas are
                // marked handled and its inertia is ended.
                if (e.IsInertial)
                {
                    e.Complete();
                    e.Handled = true;
                    return;
                }

                e.Handled = true;
            }
            else if (e.Manipulators.Count() == 0 && touchManipulationData != null && e.IsInertial)
            {
                // Inertia arriving with no fingers left during a zoom gesture is finished here.
                e.Handled = true;
                e.Complete();
            }
        }

        private void OnManipulationInertiaStarting(ManipulationInertiaStartingEventArgs e)
        {
            if (touchManipulationData != null)
            {
                //deceleration needs be adjusted according to device's dpi
                var dpiFactor = UIHelper.GetCurrentDPI();

                // WPF expresses deceleration in device-independent pixels per millisecond squared.
                // For example, a factor of 1.5 gives 7.5e-6 for translation and 1.5e-9 for
                // expansion.
                e.TranslationBehavior.DesiredDeceleration = 5 * dpiFactor / 1e+6;
                e.ExpansionBehavior.DesiredDeceleration = 0.001 * dpiFactor / 1e+6;
                e.Handled = true;
            }
        }

        private void OnManipulationCompleted(ManipulationCompletedEventArgs e)
        {
            // Inertial completions are skipped here. Any gesture data left over is cleared by
            // OnManipulationStarting on the next gesture.
            if (!e.IsInertial)
            {
                if (touchManipulationData != null)
                {
                    ZoomAndCenter result = new ZoomAndCenter()
                    {
                        Started = false,
                        Completed = true,
                        Zoom = ZoomWithCenter.Zoom
                    };
                    // The final value carries the current zoom with Completed set, which in the
                    // base shows the finger handles again.
                    ZoomWithCenter = result;
                    touchManipulationData = null;
                    e.Handled = true;
                }
            }
        }

        private void Canvas_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            OnManipulationCompleted(e);
        }

        private void Canvas_ManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
        {
            OnManipulationInertiaStarting(e);
        }

        private void Canvas_ManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            OnManipulationStarting(e);
        }

        private void Canvas_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            OnManipulationDelta(e);
        }
    }

    /// <summary>
    /// Reads and writes zoom directly on a PageScrollZoom and skips the finger-handle logic. The
    /// base constructor subscribes before _pageElement is assigned, but events only fire after
    /// construction.
    /// </summary>
    public class TouchZoomCanvasPageScrollZoom : TouchZoomCanvas
    {
        private MSAppNS.PageScrollZoom _pageElement;

        public TouchZoomCanvasPageScrollZoom(MSAppNS.PageScrollZoom element) : base(element)
        {
            this._pageElement = element;
        }

        public override ZoomAndCenter ZoomWithCenter
        {
            get
            {
                return new ZoomAndCenter
                {
                    Started = false,
                    Completed = true,
                    Zoom = _pageElement.Zoom,
                };
            }
            set
            {
                _pageElement.Zoom = value.Zoom;
            }
        }
    }
}
