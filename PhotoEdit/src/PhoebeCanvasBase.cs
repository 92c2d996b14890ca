/*
 * Provides a Canvas base class that tracks one child being dragged with the mouse and exposes
 * scale, rotate and crop entry points for subclasses. Two flags gate dragging, and both are read
 * when ElementBeingDragged is assigned: the canvas-wide AllowDragging and the per-element attached
 * CanDragged. FindCanvasChild turns any hit element, however deeply nested, into the direct child
 * of this canvas that should move. ScalePhoto, RotatePhoto and CropPhoto each call a Before hook
 * that can veto the operation, then a Do hook; in this class every Before hook returns true and
 * every Do hook is empty, so the real work lives in subclasses.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public class PhoebeCanvasBase:Canvas
    {
        #region Rotate、Zoom、Crop photos
        public RotateTransform m_RotateTransform;
        public ScaleTransform m_ScaleTransform;
        #endregion

        /// <summary>
        /// Returns false for null, so when ElementBeingDragged is assigned null its setter treats
        /// that as not draggable and clears the field.
        /// </summary>
        public static bool GetCanBeDragged( UIElement uiElement )
        {
            if ( uiElement == null )
            {
                return false;
            }

            return ( bool ) uiElement.GetValue( CanDraggedProperty );
        }

        /// <summary>
        /// A null element is ignored instead of throwing.
        /// </summary>
        public static void SetCanBeDragged( UIElement uiElement, bool value )
        {
            if ( uiElement != null )
            {
                uiElement.SetValue( CanDraggedProperty, value );
            }
        }

        /// <summary>
        /// This attached property defaults to true, so every element is draggable unless it is
        /// explicitly set to false.
        /// </summary>
        public static readonly DependencyProperty CanDraggedProperty =
            DependencyProperty.RegisterAttached( "CanDragged", typeof( bool ), typeof( PhoebeCanvasBase ),
            new UIPropertyMetadata( true ) );


        /// <summary>
        /// Canvas-wide switch that ElementBeingDragged reads in both its getter and its setter; it
        /// defaults to true.
        /// </summary>
        public static readonly DependencyProperty AllowDraggingInCanvasProperty = DependencyProperty.Register( 
            "AllowDraggingInCanvas" ,typeof(bool),typeof(PhoebeCanvasBase),
            new PropertyMetadata( true ) );

        public static readonly DependencyProperty AllowDragOutViewProperty = DependencyProperty.Register(
            "AllowDragOutView", typeof( bool ), typeof( PhoebeCanvasBase ),
            new UIPropertyMetadata( false ) );

        public bool AllowDragging
        {
            get { return ( bool ) GetValue( AllowDraggingInCanvasProperty ); }
            set { SetValue( AllowDraggingInCanvasProperty, value ); }
        }

        public bool AllowDragOutOfView
        {
            get { return (bool)GetValue(AllowDragOutViewProperty); }
            set { SetValue(AllowDragOutViewProperty, value); }
        }

        protected UIElement m_elementBeingDragged;
        /// <summary>
        /// Assigning first releases mouse capture from the previous element. It then captures the
        /// mouse on the new element only if AllowDragging and that element's CanDragged flag are
        /// both true; otherwise the field becomes null. The getter also returns null while
        /// AllowDragging is false, even if an element is still stored.
        /// </summary>
        public UIElement ElementBeingDragged
        {
            get
            {
                if ( !AllowDragging )
                {
                    return null;
                }
                return m_elementBeingDragged;
            }
            protected set
            {
                if ( m_elementBeingDragged != null )
                {
                    m_elementBeingDragged.ReleaseMouseCapture();
                }

                if ( !AllowDragging )
                {
                    m_elementBeingDragged = null;
                    return;
                }
                if ( GetCanBeDragged( value ) )
                {
                    m_elementBeingDragged = value;
                    m_elementBeingDragged.CaptureMouse();
                }
                else
                {
                    m_elementBeingDragged = null;
                }

            }
        }

        /// <summary>
        /// Climbs from a hit-test source until it reaches an element that is in Children. It uses
        /// the visual parent for Visual and Visual3D nodes and the logical parent for anything
        /// else, such as text content elements. It returns null if it passes the root without
        /// finding a match.
        /// </summary>
        public UIElement FindCanvasChild( DependencyObject depObj )
        {
            while ( depObj != null )
            {
                UIElement element = depObj as UIElement;

                if ( element != null && Children.Contains( element ) )
                {
                    break;
                }
                if ( depObj is Visual || depObj is System.Windows.Media.Media3D.Visual3D )
                {
                    depObj = VisualTreeHelper.GetParent( depObj );
                }
                else
                {
                    depObj = LogicalTreeHelper.GetParent( depObj );
                }
            }
            return depObj as UIElement;

        }
        #region classes affecting the whole canvas

        protected Point m_origCursorLocation;

        protected double m_origHorizOffset;
        protected double m_origVertOffset;
        protected bool m_isDragInProgress;

        #region scale、rotate、crop photos
        /// <summary>
        /// Each Before hook returns false to stop its operation, and the matching Do hook carries
        /// it out; subclasses override them, and the base versions allow everything and do nothing.
        /// </summary>
        protected virtual bool BeforeScalePhoto(double dScale, bool bZoomIn)
        {
            return true;
        }

        protected virtual void DoScalePhoto(double dScale, bool bZoomIn)
        {
        }

        protected virtual bool BeforeRotatePhoto(double dRotateAngle)
        {
            return true;
        }

        protected virtual void DoRotatePhoto(double dRotateAngle)
        {
        }

        protected virtual bool BeforeCropPhoto(Rect clipRect)
        {
            return true;
        }

        protected virtual void DoCropPhoto(Rect clipRect)
        {
        }

        /// <summary>
        /// DoScalePhoto is skipped when BeforeScalePhoto returns false; both hooks receive the same
        /// arguments, as they do for rotate and crop.
        /// </summary>
        public void ScalePhoto(double dCurrentScale,bool bZoomIn)
        {
            if (!BeforeScalePhoto(dCurrentScale,bZoomIn))
            {
                return;
            }
            DoScalePhoto(dCurrentScale,bZoomIn);
        }

        public void RotatePhoto(double dRotateAngle)
        {
            if (!BeforeRotatePhoto(dRotateAngle))
            {
                return;
            }
            DoRotatePhoto(dRotateAngle);
        }

        public void CropPhoto(Rect clipRect)
        {
            if (!BeforeCropPhoto(clipRect))
            {
                return;
            }
            DoCropPhoto(clipRect);
        }
        #endregion

        #endregion
    }
}
