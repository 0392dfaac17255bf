/*
 * Shows a cycling window of overlapping children: every child is laid out at the top-left corner,
 * a consecutive run of them (wrapping past the end) is faded to full opacity, and the rest are
 * faded to zero. The window is the children after _bottomIndex up to and including _topIndex. A
 * DispatcherTimer calls Next_Animation on each tick, which slides the window forward by one, fades
 * the new top child in and the oldest one out, and restacks the Z order so the top child is drawn
 * above the others. InitOnScreen rebuilds the window from scratch on Loaded and whenever OnScreen
 * is set. SampleEvent reports each fade-in when it starts and each fade-out when its animation
 * completes.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace FenteTro
{
    /// <summary>
    /// 幻灯片式面板基类
    /// </summary>
    public class SlideShowPanel : Panel
    {
        #region 事件

        #region 事件参量类

        /// <summary>
        /// 事件参量类
        /// </summary>
        public class SampleEventArgs : EventArgs
        {
            /// <summary>
            /// 此次事件中需要操作的元素的引用,其中新添的元素的引用为正数,被移除的元素的引用为负数
            /// </summary>
            public int index = -1;

            /// <summary>
            /// 此次事件是否为新添加一个可视化元素.<para/>
            /// 如果为True,表示为新添加了一个元素.<para/>
            /// 如果为Flase,表示移除了一个元素
            /// </summary>
            public bool isAdd = true;

            /// <summary>
            /// 构造函数
            /// </summary>
            /// <param name="index">此次事件中需要操作的元素的引用,其中新添的元素的引用为正数,被移除的元素的引用为负数</param>
            /// <param name="isAdd">此次事件是否为新添加一个可视化元素。如果为True,表示为新添加了一个元素，如果为Flase,表示移除了一个元素</param>
            public SampleEventArgs(int index, Boolean isAdd)
            {
                this.index = index;
                this.isAdd = isAdd;
            }
        }

        #endregion

        /// <summary>
        /// 响应事件
        /// </summary>
        /// <param name="sender">调用事件的对象</param>
        /// <param name="e">事件携带的参量</param>
        public delegate void SampleEventHandler(Object sender, SampleEventArgs e);

        /// <summary>
        /// 新加入可视化客户事件
        /// </summary>
        public event SampleEventHandler SampleEvent
        {
            // Synchronized locks on this panel instance, so concurrent adds and removes of
            // handlers are serialized.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                _sampleEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                _sampleEvent -= value;
            }
        }

        /// <summary>
        /// 引发"可视化元素创建"事件
        /// </summary>
        /// <param name="index">新添加的元素的引用</param>
        protected virtual void RaiseSampleEvent_In(int index)
        {
            // The constructor always subscribes a handler, so _sampleEvent is non-null here unless
            // every handler, including that one, has been removed.
            _sampleEvent(this, new SampleEventArgs(index, true));
        }

        /// <summary>
        /// 引发"可视化元素移除"事件
        /// </summary>
        /// <param name="index">被移除的元素的引用</param>
        protected virtual void RaiseSampleEvent_Out(int index)
        {
            // Called only from the Completed handler in FadeOut, so this notice comes after the
            // fade has finished, unlike the fade-in notice, which comes before the animation
            // starts.
            _sampleEvent(this, new SampleEventArgs(index, false));
        }

        #endregion

        #region 属性

        /// <summary>
        /// 表示滑动时可以同时出现的元素个数的属性
        /// </summary>
        public int OnScreen
        {
            // Stores the requested count and rebuilds the window at once. With no children,
            // InitOnScreen returns early and the getter keeps its previous value.
            set
            {
                _onScreenMax = value;
                InitOnScreen();
            }
            get
            {
                // Returns the effective count, which is the requested count clamped to the number
                // of children: asking for 5 with 3 children gives 3.
                return _onScreen;
            }
        }

        /// <summary>
        /// 表示快速滑动时透明度变化的持续时间
        /// </summary>
        public TimeSpan FadeTimeShort
        {
            set
            {
                _fadeTimeShort = value;
            }
            get
            {
                return _fadeTimeShort;
            }
        }

        /// <summary>
        /// 表示慢速滑动时透明度变化的持续时间
        /// </summary>
        public TimeSpan FadeTimeLong
        {
            set
            {
                _fadeTimeLong = value;
            }
            get
            {
                return _fadeTimeLong;
            }
        }

        /// <summary>
        /// 渐变样式
        /// </summary>
        public enum FadeMode
        { None, InOnly, OutOnly, InOut, OutIn, Together }

        /// <summary>
        /// 表示滑动时透明度变化样式的属性
        /// </summary>
        public FadeMode FadeModePorperty
        {
            set
            {
                _fadeMode = value;
            }
            get
            {
                return _fadeMode;
            }
        }

        /// <summary>
        /// 表示进行淡入淡出滑动的间隔时间的属性
        /// </summary>
        public TimeSpan Interval
        {
            set
            {
                // The period between automatic slides; it defaults to 10 seconds in the
                // constructor.
                _slideTicker.Interval = value;
            }
            get
            {
                return _slideTicker.Interval;
            }
        }

        /// <summary>
        /// 表示是否正在进行淡入淡出滑动的属性
        /// </summary>
        public Boolean IsPlaying
        {
            set
            {
                // Only starts or stops the timer and does not touch the current opacities, so
                // pausing freezes the window where it is.
                _slideTicker.IsEnabled = value;
            }
            get
            {
                return _slideTicker.IsEnabled;
            }
        }

        #endregion

        #region 方法

        /// <summary>
        /// 构造函数
        /// </summary>
        public SlideShowPanel()
        {
            // The timer is enabled here, before the panel is ever loaded, so sliding is on by
            // default.
            _slideTicker.Interval = TimeSpan.FromSeconds(10);
            _slideTicker.IsEnabled = true;
            _slideTicker.Tick += new EventHandler(dispatcherTimer_slideTicker);
            SampleEvent += new SampleEventHandler(_slideShowPanel_SampleEvent);
            // The window can only be built once children exist, which is why InitOnScreen runs on
            // Loaded and not in the constructor.
            Loaded += (sender, e) =>
            {
                InitOnScreen();
                if (_playingWhenUnloaded)
                    IsPlaying = true;
            };
            // Off the visual tree the ticker stops, so it no longer roots the panel; it resumes on Loaded.
            Unloaded += (sender, e) =>
            {
                // Remembers whether sliding was on, so that Loaded resumes it only if it was
                // running.
                _playingWhenUnloaded = IsPlaying;
                IsPlaying = false;
            };
        }

        /// <summary>
        /// 新加入可视化客户事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _slideShowPanel_SampleEvent(Object sender, SampleEventArgs e)
        {
        }

        /// <summary>
        /// 滑动函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dispatcherTimer_slideTicker(object sender, EventArgs e)
        {
            // Each tick performs one slow forward slide using the long fade time.
            Next_Animation();
        }

        /// <summary>
        /// 初始化屏显参量
        /// </summary>
        private void InitOnScreen()
        {
            int i;
            // With no children there is nothing to index, and the effective count keeps its old
            // value.
            if (Children.Count <= 0)
            { return; }
            // The timer is paused so that a tick cannot move the indices while the window is being
            // rebuilt, and it is restored at the end.
            Boolean isPlaying = IsPlaying;
            IsPlaying = false;
            // Every child is hidden instantly, with no event, so the fade-ins below start from a
            // clean state.
            for (i = 0; i < Children.Count; i++)
            { FadeOut(i, TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(0), false); }
            if (_onScreenMax >= Children.Count)
            { _onScreen = Children.Count; }
            else
            { _onScreen = _onScreenMax; }
            // -1 is the unset state; the first build makes child 0 the top of the window.
            if (_topIndex < 0)
            { _topIndex = 0; }
            // Walks back _onScreen steps from the top with wraparound. Example: 5 children, 2 on
            // screen, top 0 gives bottom -1→4, then 3, so children 4 and 0 are visible. If every
            // child is on screen, bottom lands on top.
            _bottomIndex = _topIndex;
            for (i = 0; i < _onScreen; i++)
            {
                _bottomIndex--;
                if (_bottomIndex < 0)
                { _bottomIndex = Children.Count - 1; }
            }
            // Restacks the children before the fade-ins, so the newest child is already drawn
            // above the others.
            SetZIndex();
            int index = _bottomIndex;
            // Starts one past the bottom and fades in _onScreen children instantly; in the example
            // these are 4 then 0. These fade-ins do raise SampleEvent.
            for (i = 0; i < _onScreen; i++)
            {
                index++;
                if (index >= Children.Count)
                { index = 0; }
                FadeIn(index, TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(0));
            }
            // Restores whatever play state the caller had before the rebuild.
            IsPlaying = isPlaying;
        }

        /// <summary>
        /// 重置Z轴的显示位置值
        /// </summary>
        private void SetZIndex()
        {
            // Numbering starts just after the top and wraps, so the top child gets the highest Z
            // value. Example: 4 children, top 1 gives 2→10, 3→11, 0→12, 1→13.
            int index = _topIndex;
            index++;
            if (index >= Children.Count)
            {
                index = 0;
            }
            for (int i = 0; Children.Count > i; i++)
            {
                SetZIndex(Children[index], (10 + i));
                index++;
                if (index >= Children.Count)
                {
                    index = 0;
                }
            }
        }

        /// <summary>
        /// 更新底端和顶端值
        /// </summary>
        private void Next()
        {
            // Both ends move forward together with wraparound, so the window keeps its size. The
            // new top is the child to reveal, and the new bottom is the oldest visible child,
            // which must be hidden.
            _topIndex++;
            _bottomIndex++;
            if (_topIndex >= Children.Count)
            { _topIndex = 0; }
            if (_bottomIndex >= Children.Count)
            { _bottomIndex = 0; }
            SetZIndex();
        }

        /// <summary>
        /// 更新底端和顶端值
        /// </summary>
        private void Previous()
        {
            // Runs after the refresh in the Previous_ methods, because that refresh needs the
            // indices from before the step back.
            _topIndex--;
            _bottomIndex--;
            if (_topIndex < 0)
            { _topIndex = Children.Count - 1; }
            if (_bottomIndex < 0)
            { _bottomIndex = Children.Count - 1; }
            SetZIndex();
        }

        /// <summary>
        /// 快速刷新屏显
        /// </summary>
        /// <param name="fadeInIndex">需要淡入的元素的引用</param>
        /// <param name="fadeOutIndex">需要淡出的元素的引用</param>
        private void Refresh_Quick(Int32 fadeInIndex, Int32 fadeOutIndex)
        {
            Refresh_Engine(fadeInIndex, fadeOutIndex, _fadeTimeShort);
        }

        /// <summary>
        /// 带动画的刷新屏显
        /// </summary>
        /// <param name="fadeInIndex">需要淡入的元素的引用</param>
        /// <param name="fadeOutIndex">需要淡出的元素的引用</param>
        private void Refresh_Animation(Int32 fadeInIndex, Int32 fadeOutIndex)
        {
            Refresh_Engine(fadeInIndex, fadeOutIndex, _fadeTimeLong);
        }

        /// <summary>
        /// 刷新屏显引擎
        /// </summary>
        /// <param name="fadeInIndex">需要淡入的元素的引用</param>
        /// <param name="fadeOutIndex">需要淡出的元素的引用</param>
        /// <param name="fadeTime">渐变过程持续时间</param>
        private void Refresh_Engine(Int32 fadeInIndex, Int32 fadeOutIndex, TimeSpan fadeTime)
        {
            // When all children are on screen, the top and bottom indices coincide, so this early
            // return turns a slide into a Z reorder only.
            UIElement fadeInElement = Children[fadeInIndex];
            UIElement fadeOutElement = Children[fadeOutIndex];
            if (fadeInElement == fadeOutElement)
            { return; }
            // Zero delay and zero duration make a fade instant, which is what None gives and what
            // the unused half of InOnly and OutOnly gets.
            TimeSpan inDelay = TimeSpan.FromSeconds(0), inDuration = TimeSpan.FromSeconds(0);
            TimeSpan outDelay = TimeSpan.FromSeconds(0), outDuration = TimeSpan.FromSeconds(0);
            switch (_fadeMode)
            {
                // InOnly animates only the incoming child, and the outgoing one vanishes at once.
                case FadeMode.InOnly:
                    inDuration = fadeTime;
                    break;
                case FadeMode.OutOnly:
                    outDuration = fadeTime;
                    break;
                // InOut fades the new child in first, then starts the outgoing fade after one fade
                // time, so a full slide takes twice fadeTime.
                case FadeMode.InOut:
                    outDelay = fadeTime;
                    inDuration = fadeTime;
                    outDuration = fadeTime;
                    break;
                // OutIn is the reverse: the old child fades out first, and the new one begins
                // after one fade time.
                case FadeMode.OutIn:
                    inDelay = fadeTime;
                    inDuration = fadeTime;
                    outDuration = fadeTime;
                    break;
                case FadeMode.Together:
                    inDuration = fadeTime;
                    outDuration = fadeTime;
                    break;
                case FadeMode.None:
                    break;
            }
            FadeIn(fadeInIndex, inDelay, inDuration);
            FadeOut(fadeOutIndex, outDelay, outDuration);
        }

        /// <summary>
        /// 让某些元素显示出来
        /// </summary>
        /// <param name="index">这个元素的引用</param>
        /// <param name="beginTime">经过多长时间才开始显示出来(例如设为TimeSpan.FromSeconds(5),则5秒后开始显示出来)</param>
        /// <param name="Duration">渐变过程持续时间</param>
        /// <param name="raiseEvent">是否引发事件</param>
        private void FadeIn(Int32 index, TimeSpan beginTime, TimeSpan Duration, Boolean raiseEvent = true)
        {
            // The index is read from Children at the moment of the call, so it must be in range
            // for the current child count.
            UIElement element = Children[index];
            Storyboard storyboard = new Storyboard();
            DoubleAnimation doubleAnimation = new DoubleAnimation();
            // The event fires synchronously before the animation starts, even when beginTime
            // delays the fade.
            if (raiseEvent)
            {
                RaiseSampleEvent_In(index);
            }
            doubleAnimation.To = 1;
            doubleAnimation.BeginTime = beginTime;
            doubleAnimation.Duration = new Duration(Duration);
            Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath(OpacityProperty));
            storyboard.Children.Add(doubleAnimation);
            // SnapshotAndReplace starts from the current opacity instead of jumping and drops the
            // earlier animation, so finished fades do not pile up. The cast requires every child
            // to be a FrameworkElement.
            storyboard.Begin((FrameworkElement)element, HandoffBehavior.SnapshotAndReplace);
        }

        /// <summary>
        /// 让某些元素隐藏起来
        /// </summary>
        /// <param name="index">这个元素的引用</param>
        /// <param name="beginTime">经过多长时间才开始隐藏起来(例如设为TimeSpan.FromSeconds(5),则5秒后开始隐藏起来)</param>
        /// <param name="Duration">渐变过程持续时间</param>
        /// <param name="raiseEvent">是否引发事件</param>
        private void FadeOut(Int32 index, TimeSpan beginTime, TimeSpan Duration, Boolean raiseEvent = true)
        {
            UIElement element = Children[index];
            Storyboard storyboard = new Storyboard();
            DoubleAnimation doubleAnimation = new DoubleAnimation();
            doubleAnimation.To = 0;
            doubleAnimation.BeginTime = beginTime;
            doubleAnimation.Duration = new Duration(Duration);
            // The index is captured by the lambda, so the handler reports the child that was faded
            // even if the window has moved since. The event only comes after the delay and the
            // duration have elapsed.
            doubleAnimation.Completed += new EventHandler((sender2, e2) =>
            {
                if (raiseEvent)
                {
                    RaiseSampleEvent_Out(index);
                }
            });
            Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath(OpacityProperty));
            storyboard.Children.Add(doubleAnimation);
            // SnapshotAndReplace starts from the current opacity instead of jumping and drops the
            // earlier animation, so finished fades do not pile up. The cast requires every child
            // to be a FrameworkElement.
            storyboard.Begin((FrameworkElement)element, HandoffBehavior.SnapshotAndReplace);
        }

        /// <summary>
        /// 快速下一个函数
        /// </summary>
        public void Next_Quick()
        {
            // Each of the four public navigation methods guards against an empty panel this way,
            // since the index math divides up Children.Count.
            if (Children.Count <= 0)
            { return; }
            Next();
            Refresh_Quick(_topIndex, _bottomIndex);
        }

        /// <summary>
        /// 动画下一个
        /// </summary>
        public void Next_Animation()
        {
            if (Children.Count <= 0)
            { return; }
            Next();
            Refresh_Animation(_topIndex, _bottomIndex);
        }

        /// <summary>
        /// 快速上一个函数
        /// </summary>
        public void Previous_Quick()
        {
            if (Children.Count <= 0)
            { return; }
            // Going back reveals the bottom child, which sits just outside the window, and hides
            // the current top; Previous then shifts both indices down.
            Refresh_Quick(_bottomIndex, _topIndex);
            Previous();
        }

        /// <summary>
        /// 动画上一个函数
        /// </summary>
        public void Previous_Animation()
        {
            if (Children.Count <= 0)
            { return; }
            Refresh_Animation(_bottomIndex, _topIndex);
            Previous();
        }

        /// <summary>
        /// Measuring布局事件
        /// </summary>
        /// <param name="availableSize"></param>
        /// <returns></returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            Size userSize = availableSize;
            // An infinite desired size is not allowed, so where the room is unbounded the panel
            // asks for its largest child in that direction.
            Size childrenSize = new Size();
            foreach (UIElement child in InternalChildren)
            {
                // Each child is measured with the panel's full room, which may be infinite, so it
                // reports its natural size.
                child.Measure(userSize);
                childrenSize.Width = Math.Max(childrenSize.Width, child.DesiredSize.Width);
                childrenSize.Height = Math.Max(childrenSize.Height, child.DesiredSize.Height);
            }
            // Bounded room is returned unchanged, so the panel asks for all the space it is given
            // in that direction.
            if (double.IsInfinity(availableSize.Width)) availableSize.Width = childrenSize.Width;
            if (double.IsInfinity(availableSize.Height)) availableSize.Height = childrenSize.Height;
            return availableSize;
        }

        /// <summary>
        /// Arranging布局事件
        /// </summary>
        /// <param name="finalSize"></param>
        /// <returns></returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // All children share the same origin and keep their desired sizes, so they overlap;
            // the Z values and opacities decide which one is seen.
            foreach (UIElement child in InternalChildren)
            {
                child.Arrange(new Rect(new Point(0.0, 0.0), child.DesiredSize));
            }
            return finalSize;
        }

        #endregion

        /// <summary>
        /// Backing delegate for SampleEvent. The constructor adds an empty handler, so the raise
        /// methods can call it without a null check.
        /// </summary>
        private SampleEventHandler _sampleEvent;

        /// <summary>
        /// Created per panel; its Tick drives the automatic forward slides.
        /// </summary>
        private DispatcherTimer _slideTicker = new DispatcherTimer();

        private Boolean _playingWhenUnloaded;

        /// <summary>
        /// Index of the newest visible child, which gets the highest Z value; -1 until the first
        /// InitOnScreen.
        /// </summary>
        private int _topIndex = -1;

        /// <summary>
        /// Index of the child just below the window, which is not shown; the visible run is
        /// bottom+1 through top.
        /// </summary>
        private int _bottomIndex = -1;

        /// <summary>
        /// The requested number of visible children, as set through OnScreen; _onScreen is the
        /// value after clamping.
        /// </summary>
        private int _onScreenMax = 1;

        private int _onScreen = 1;

        /// <summary>
        /// Used by the _Quick navigation methods.
        /// </summary>
        private TimeSpan _fadeTimeShort = TimeSpan.FromMilliseconds(200);

        /// <summary>
        /// Used by the _Animation methods and so by the timer.
        /// </summary>
        private TimeSpan _fadeTimeLong = TimeSpan.FromSeconds(2);

        /// <summary>
        /// The default, OutIn, hides the old child before revealing the new one.
        /// </summary>
        private FadeMode _fadeMode = FadeMode.OutIn;
    }
}
