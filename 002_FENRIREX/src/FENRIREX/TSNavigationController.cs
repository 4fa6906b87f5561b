#region Headers

using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using UnityEngine;
using UnityEngine.UI;

#endregion

namespace FENRIREX
{
	/// <summary>
	/// 
	/// A container for TSViewController instances. 
	/// Supports a stack of TSBaseViewControllers which can consist of single TSViewControllers and other TSNavigationControllers.
	/// When navigating to a new item on a lower, not top level, item in the list, it will remove everything in between.
	/// </summary>
	[PropertyReferenceDrawer(PropertyReferenceDrawerAttribute.DisplayMode.FENRIREXMode)]
	public class TSNavigationController : TSBaseViewController
	{
        #region Public data
        /// <summary>
        /// The rootcontroller of this controller.
        /// </summary>
        public TSViewController rootViewController = null;
        #endregion

        #region Non-Serialized Field Data
        /// <summary>
        /// The metadata for transition commands.
        /// </summary>
        private class TransitionCommand
        {
            public TransitionCommand() { }
            public TransitionCommand( TransitionType transitionType, TSBaseViewController viewController = null, bool animated = true )
            {
                this.transitionType = transitionType;
                baseViewController = viewController;
                this.animated = animated;
            }
            /// <summary>
            /// All basic Transition commands supported by the TSNavigationController. 
            /// </summary>
            public enum TransitionType
            {
                Push,
                Pop,
                PopToRoot,
                PopAndPush,
                PopToVC,
                PushNavigation,
                PopNavigation
            }
            public TransitionType transitionType;
            public TSBaseViewController baseViewController = null;
            public bool animated = true;
            public bool transitionOutCurrent = true;
        }
        /// <summary>
        /// The previous state of the graphic raycaster before this Navigator was interacting.
        /// </summary>
        bool? previousRaycasterState = null;
        /// <summary>
        /// The transition queue of commands.
        /// </summary>
        private List<TransitionCommand> transitionQueue = new List<TransitionCommand>();
        /// <summary>
        /// 
        /// Flag for queueing transitions rather then ignoring commands while in transition;
        /// Only works when the navigators stack is higher or equal to zero.
        /// Set to false, if this is not supported behaviour in TSNavigationController subclasses.
        /// </summary>
        public bool allowTransitionQueueing = true;
        /// <summary>
        /// The stack of controllers managed by this navigator.
        /// </summary>
        protected List<TSBaseViewController> navigationStack = new List<TSBaseViewController>();
        #endregion

             #region serialized field data
        /// <summary>
        /// The graphic raycaster attached to the canvas.
        /// </summary>
        [SerializeField]
        UnityEngine.UI.GraphicRaycaster graphicRayCaster = null;
        /// <summary>
        /// The canvas containing the stuff.
        /// </summary>
        [SerializeField]
        Canvas canvas = null;
        #endregion
        #region Properties
        /// <summary>
        /// A read-only collection view on the navigationStack.
        /// </summary>
        /// <value>The navigation stack ro.</value>
        public ReadOnlyCollection<TSBaseViewController> NavigationStack { get { return navigationStack.AsReadOnly(); } }
        /// <summary>
        /// Gets the graphic ray caster and caches the reference if needed.
        /// </summary>
        /// <value>The graphic ray caster.</value>
        GraphicRaycaster GraphicRayCaster
        {
            get
            {
                if ( graphicRayCaster == null )
                {
                    graphicRayCaster = Canvas.GetComponent<GraphicRaycaster>();
                }
                return graphicRayCaster;
            }
        }
        /// <summary>
        /// Gets the canvas and caches the reference if needed.
        /// </summary>
        /// <value>The canvas.</value>
        Canvas Canvas
        {
            get
            {
                if ( canvas == null )
                {
                    FENRIREXDebug.LogWarning("TSNavigationController::Canvas: canvas is null, attempting to find a canvas object. This is inefficient!");
                    canvas = GameObject.FindObjectOfType<Canvas>();
                }
                return canvas;
            }
        }
        /// <summary>
        /// Overwriting the default behaviour to disable and enable the graphic raycaster as well.
        /// </summary>
        public override void SetIsInTransition(bool value)
        {
            if ( GraphicRayCaster != null )
            {
                if ( !value )
                {
                    if ( previousRaycasterState != null)
                    {
                        GraphicRayCaster.enabled = (bool)previousRaycasterState;
                    }
                    else
                    {
                        GraphicRayCaster.enabled = true;
                    }
                }
                else
                {
                    previousRaycasterState = GraphicRayCaster.enabled;
                    GraphicRayCaster.enabled = false;
                }
            }
            base.SetIsInTransition(value);
        }
        /// <summary>
        /// Looks up the local top ViewController of the stack level this 
        /// Navigator is on. When no suitable controller is found, the rootViewController is returned.
        /// The actual top VC can be found with TopViewController.
        /// </summary>
        /// <returns>The top view controller.</returns>
        public TSViewController LocalTopViewController
        {
            get
            {
                TSViewController topController = null;
                if ( navigationStack.Count > 0)
                {
                    for ( int t = navigationStack.Count - 1; topController == null && t >= 0; t--)
                    {
                        TSViewController nextController = navigationStack[t] as TSViewController;
                        if ( nextController != null )
                        {
                            topController = nextController;
                        }
                    }
                }
                if ( topController == null )//We haven't found a top controller on this level, so return the root ViewController;
                {
                    topController = rootViewController;
                }
                return topController;
            }
        }
        /// <summary>
        /// Does a recursive lookup to find the top ViewController of the stack level this 
        /// Navigator is on. When no suitably controller is found, the rootViewController is returned.
        /// The top VC on some lower local level can be found with LocalTopViewController.
        /// </summary>
        /// <returns>The top view controller.</returns>
        public TSViewController TopViewController
        {
            get
            {
                TSViewController topController = null;
                if ( navigationStack.Count > 0 )
                {
                    for ( int t = navigationStack.Count - 1; topController == null && t >= 0; t-- )
                    {
                        TSViewController nextController = navigationStack[t] as TSViewController;
                        if ( nextController != null )
                        {
                            topController = nextController;
                        }
                        else
                        {
                            TSNavigationController nextNavigationController = navigationStack[t] as TSNavigationController;
                            if ( nextNavigationController != null )
                            {
                                topController = nextNavigationController.TopViewController;
                            }
                        }
                    }
                }
                if ( topController == null )//We haven't found a top controller on this level, so return the root ViewController;
                {
                    topController = rootViewController;
                }
                return topController;
            }
        }
        #endregion
        #region Unity Interface
        /// <summary>
        /// Awake this instance.
        /// </summary>
        public void Awake()
        {
            if ( rootViewController != null )
            {
                rootViewController.NavigationController = this;
            }
        }
        /// <summary>
        /// Update this instance.
        /// </summary>
        public void Update()
        {
            TSViewController topController = TopViewController;
            if ( topController != null )
            {
                topController.HandleInput();
            }
        }
        #endregion
        #region Navigation
        /// <summary>
        /// Pushes a navigationcontroller to the stack.
        /// </summary>
        /// <param name="newNavigationController">New navigationcontroller.</param>
        /// <param name="animated">If set to <c>true</c> animated.</param>
        public Coroutine PushNavigationController( TSNavigationController newNavigationController, bool transitionOutCurrent, bool animated = true)
        {
            if ( IsInTransition )
            {
                if ( allowTransitionQueueing )
                {
                    transitionQueue.Add( new TransitionCommand( TransitionCommand.TransitionType.PushNavigation, newNavigationController, animated) { transitionOutCurrent = transitionOutCurrent } );
                    FENRIREXDebug.Log("Adding " + transitionQueue[transitionQueue.Count - 1].transitionType + " to queue");
                }
                else
                {
                    FENRIREXDebug.LogError("Cannot start transition during another transition!");
                }
                return null;
            }
            if ( newNavigationController == null )
            {
                FENRIREXDebug.LogWarning("Attempting to push null navigationController!");
                return null;
            }
            if ( navigationStack.Contains( newNavigationController ) )
            {
                FENRIREXDebug.LogWarning("Pushed navigationcontroller is already on the stack!");
                return null;
            }
            if ( newNavigationController.NavigationController != null && newNavigationController.NavigationController != this)
            {
                FENRIREXDebug.LogWarning("Pushed navigationcontroller is already on a different navigationStack!");
                return null;
            }
            SetIsInTransition(true);
            return StartCoroutine( PushNavigationControllerRoutine( newNavigationController, transitionOutCurrent, animated ) );
        }
        /// <summary>
        /// Routine for pushing a new navigation controller to the current navigation stack.
        /// </summary>
        /// <returns>The navigation controller routine.</returns>
        /// <param name="newNavigationController">New navigation controller.</param>
        /// <param name="animated">If set to <c>true</c> animated.</param>
        private IEnumerator PushNavigationControllerRoutine( TSNavigationController newNavigationController, bool transitionOutCurrent, bool animated)
        {
            if ( newNavigationController == null )
            {
                FENRIREXDebug.LogWarning("Attempting to push null navigationController!");
                SetIsInTransition(false);
                HandleNextQueueItem();
                yield break;
            }
            if ( navigationStack.Contains( newNavigationController ) )
            {
                FENRIREXDebug.LogWarning("Pushed navigationController is already on the stack!");
                SetIsInTransition(false);
                HandleNextQueueItem();
                yield break;
            }
            if ( newNavigationController.NavigationController != null && newNavigationController.NavigationController != this)
            {
                FENRIREXDebug.LogWarning("Attempting to push a navigationController that is already on a different navigationStack!");
                SetIsInTransition(false);
                HandleNextQueueItem();
                yield break;
            }
            if ( newNavigationController.rootViewController == null )
            {
                FENRIREXDebug.LogWarning("Attempting to push a navigationController that has no RootViewController!");
                SetIsInTransition(false);
                HandleNextQueueItem();
                yield break;
            }
            TSViewController lastController = TopViewController;
            //Transition out of last Item
            if ( lastController != null && transitionOutCurrent )
            {
                lastController.ViewWillDisappear(animated);
                if ( animated )
                {
                    yield return lastController.StartTransitionOut(animated);
                }
                else
                {
                    lastController.StartTransitionOut(animated);
                }
                lastController.ViewDidDisappear(animated);
                lastController.gameObject.SetActive(false);
            }
            //Add new controller to stack

            navigationStack.Add( newNavigationController );
            newNavigationController.NavigationController = this;
            newNavigationController.SetIsInTransition(true);
            newNavigationController.rootViewController.SetIsInTransition(true);
            newNavigationController.navigationStack.Add( newNavigationController.rootViewController );
            newNavigationController.rootViewController.NavigationController = newNavigationController;
            //Transition In New Item
            newNavigationController.rootViewController.ViewWillAppear(animated);
            if ( animated )
            {
                yield return newNavigationController.rootViewController.StartTransitionIn(animated);
            }
            else
            {
                newNavigationController.rootViewController.StartTransitionIn(animated);
            }
            //Finished Push
            newNavigationController.rootViewController.SetIsInTransition(false);
            newNavigationController.SetIsInTransition(false);
            SetIsInTransition(false);
            newNavigationController.rootViewController.ViewDidAppear(animated);
            HandleNextQueueItem();
        }
        /// <summary>
        /// Pushes the view controller.
        /// <param name="animated">If set to <c>true</c> animated.</param>
        public Coroutine PushViewController( TSViewController newViewcontroller, bool animated = true )
        {
            if( IsInTransition )
            {
                if ( allowTransitionQueueing )
                {
                    transitionQueue.Add( new TransitionCommand( TransitionCommand.TransitionType.Push, newViewcontroller, animated) );
                    FENRIREXDebug.Log("Adding " + transitionQueue[transitionQueue.Count - 1].transitionType + " to queue");
                }
                else
                {
                    FENRIREXDebug.LogError("Cannot start transition during another transition!");
                }
                return null;
            }
            SetIsInTransition(true);
            return StartCoroutine( PushViewControllerRoutine( newViewcontroller, animated ) );
        }
        /// <summary>
        /// Routine for pushing a new view controller onto the current navigation stack.
        /// if a level suited viewcontroller was found.
        /// </summary>
        /// <returns>The view controller routine.</returns>
        /// <param name="newViewcontroller">New view controller.</param>
        /// <param name="animated">If set to <c>true</c> animated.</param>
        private IEnumerator PushViewControllerRoutine( TSViewController newViewcontroller, bool animated )
        {
            if ( newViewcontroller == null )
            {
                FENRIREXDebug.LogWarning("Attempting to push null viewController!");
                SetIsInTransition(false);
                HandleNextQueueItem();
                yield break;
            }
            if ( navigationStack.Contains( newViewcontroller ) )
            {
                FENRIREXDebug.LogWarning("Pushed viewController is already on the stack!");
                SetIsInTransition(false);
                HandleNextQueueItem();
                yield break;
            }
            if ( newViewcontroller.NavigationController != null && newViewcontroller.NavigationController != this)
            {
                FENRIREXDebug.LogWarning("Attempting to push a viewController that is already on a different navigationStack!");
                SetIsInTransition(false);
                HandleNextQueueItem();
                yield break;
            }
            TSViewController lastController = TopViewController;
            //Transition out of last Item
            if ( lastController != null )
            {
                lastController.ViewWillDisappear(animated);
                if ( animated )
                {
                    yield return lastController.StartTransitionOut(animated);
                }
                else
                {
                    lastController.StartTransitionOut(animated);
                }
                lastController.ViewDidDisappear(animated);
                lastController.gameObject.SetActive(false);
            }
            //Add new controller to stack
            navigationStack.Add( newViewcontroller );
            newViewcontroller.NavigationController = this; 
            //Transition In New Item
            newViewcontroller.ViewWillAppear(animated);
            if ( animated )
            {
                yield return newViewcontroller.StartTransitionIn(animated);
            }
            else
            {
                newViewcontroller.StartTransitionIn(animated);
            }
            //Finished Push
            SetIsInTransition(false);
            newViewcontroller.ViewDidAppear(animated);
            HandleNextQueueItem();
        }
        /// <summary>
        /// Pops off the current navigationcontroller from the navigation stack.
        /// </summary>
        /// <param name="animated">If set to <c>true</c> animated.</param>
        public Coroutine PopNavigationController(bool animated = true)
        {
            if( IsInTransition )
            {
                if ( allowTransitionQueueing )
                {
                    transitionQueue.Add( new TransitionCommand( TransitionCommand.TransitionType.PopNavigation, null, animated) );
                }
                else
                {
                    FENRIREXDebug.LogError("Cannot start transition during another transition!");
                }
                return null;
            }
            SetIsInTransition(true);
            return StartCoroutine( PopNavigationControllerRoutine( animated ) );
        }
        /// <summary>
        /// Routine for popping off the current navigationcontroller from the navigation stack.
        /// </summary>
        /// <returns>The navigation controller routine.</returns>
        /// <param name="animated">If set to <c>true</c> animated.</param>
        private IEnumerator PopNavigationControllerRoutine( bool animated )
        {
            if ( NavigationController == null )
            {
                FENRIREXDebug.LogWarning("Attempting to pop the root navigation controller!");
                SetIsInTransition(false);
                HandleNextQueueItem();
                yield break;
            }
            //Transition out of last Item
            yield return StartCoroutine( TransitionOutNavigationControllerRoutine(this, animated));
            PopAllFromStack();
            navigationStack.Clear();

            //Remove last controller to stack
            NavigationController.navigationStack.Remove( this );

            //Transition In New Item
            TSViewController nextController = NavigationController.TopViewController;
            nextController.ViewWillAppear(animated);
            if ( animated )
            {
                yield return nextController.StartTransitionIn(animated);
            }
            else
            {
                nextController.StartTransitionIn(animated);
            }
            //Finished Push
            SetIsInTransition(false);
            NavigationController.SetIsInTransition(false);
            NavigationController = null;

            nextController.ViewDidAppear(animated);
            HandleNextQueueItem();
        }
        /// <summary>
        /// Pops off the current viewcontroller from the navigation stack.
        /// </summary>
        /// <param name="animated">If set to <c>true</c> animated.</param>
        public Coroutine PopViewController(bool animated = true)
        {
            if( IsInTransition )
            {
                if ( allowTransitionQueueing )
                {
                    transitionQueue.Add( new TransitionCommand( TransitionCommand.TransitionType.Pop, null, animated) );
                }
                else
                {
                    FENRIREXDebug.LogError("Cannot start transition during another transition!");
                }
                return null;
            }
            SetIsInTransition(true);
            return StartCoroutine( PopViewControllerRoutine( animated ) );
        }
        /// <summary>
        /// Routine for popping off the current viewcontroller from the navigation stack.
        /// </summary>
        /// <returns>The view controller routine.</returns>
        /// <param name="animated">If set to <c>true</c> animated.</param>
        private IEnumerator PopViewControllerRoutine( bool animated )
        {
            if ( navigationStack.Count == 0 && NavigationController == null )
            {
                FENRIREXDebug.LogWarning("Attempting to pop viewController with nothing on the stack!");
                SetIsInTransition(false);
                HandleNextQueueItem();
                yield break;
            }
            if ( navigationStack.Count == 1 && rootViewController == null )
            {
                FENRIREXDebug.LogWarning("Attempting to pop viewController but no follow-up controller available!");
                SetIsInTransition(false);
                HandleNextQueueItem();
                yield break;
            }
            //Transition out of last Item
            TSViewController lastController = TopViewController;
            lastController.NavigationController = null;
            lastController.ViewWillDisappear(animated);

            if ( animated )
            {
                yield return lastController.StartTransitionOut(animated);
            }
            else
            {
                lastController.StartTransitionOut(animated);
            }
            lastController.ViewDidDisappear(animated);
            lastController.gameObject.SetActive(false);
            //Remove last controller to stack
            navigationStack.Remove( lastController );

            {//Transition In New Item
                TSViewController nextController;
                if ( NavigationController != null && navigationStack.Count == 0 )//navigate to navigator one up
                {
                    NavigationController.navigationStack.Remove( this );
                    nextController = NavigationController.TopViewController;
                    nextController.ViewWillAppear(animated);
                    if ( animated )
                    {
                        yield return nextController.StartTransitionIn(animated);
                    }
                    else
                    {
                        nextController.StartTransitionIn(animated);
                    }
                    NavigationController = null;
                }
                else//Navigate up to the rootViewController
                {
                    nextController = rootViewController;
                    if ( navigationStack.Count > 0 )
                    {
                        nextController = TopViewController;
                    }
                    nextController.ViewWillAppear(animated);
                    if ( animated )
                    {
                        yield return nextController.StartTransitionIn(animated);
                    }
                    else
                    {
                        nextController.StartTransitionIn(animated);
                    }
                }
                SetIsInTransition(false);
                nextController.ViewDidAppear(animated);
            }//End of transition in anonymous scope

            HandleNextQueueItem();
        }
        /// <summary>
        /// Pops to root view controller.
        /// </summary>
        /// <param name="animated">If set to <c>true</c> animated.</param>
        public Coroutine PopToRootViewController(bool animated = true)
        {
            if( IsInTransition )
            {
                if ( allowTransitionQueueing )
                {
                    transitionQueue.Add( new TransitionCommand( TransitionCommand.TransitionType.PopToRoot, null, animated) );
                    FENRIREXDebug.Log("Adding " + transitionQueue[transitionQueue.Count - 1].transitionType + " to queue");
                }
                else
                {
                    FENRIREXDebug.LogError("Cannot start transition during another transition!");
                }
                return null;
            }
            SetIsInTransition(true);
            return StartCoroutine( PopToRootViewControllerRoutine( animated ) );
        }

        public IEnumerator TransitionOutNavigationControllerRoutine( TSNavigationController owner, bool animated)
        {
            List<TSNavigationController> controllersToTransitionOut = GetAllNavigationControllersInside ( owner);
            controllersToTransitionOut.Add(owner);
            //Hide all current VC's on stack 
            List<Coroutine> transitionOutRoutines = new List<Coroutine>( controllersToTransitionOut.Count );
            for ( int i = 0; i < controllersToTransitionOut.Count; i++)
            {
                TSNavigationController currentController = controllersToTransitionOut[i];
                currentController.LocalTopViewController.ViewWillDisappear(animated);
                if ( animated )
                {
                    transitionOutRoutines.Add( currentController.LocalTopViewController.StartTransitionOut(animated));
                }
                else
                {
                    currentController.LocalTopViewController.StartTransitionOut(animated);
                }
            }
            if ( animated )//So we can transition in one big batch, instead of pausing the stack for each transition
            {
                for ( int i = 0; i < transitionOutRoutines.Count; i++)
                {
                    yield return transitionOutRoutines[i];
                }
            }
            for ( int i = 0; i < controllersToTransitionOut.Count; i++)
            {
                TSNavigationController currentController = controllersToTransitionOut[i];
                currentController.LocalTopViewController.ViewDidDisappear(animated);
                currentController.LocalTopViewController.gameObject.SetActive(false);
                if ( currentController != owner )
                {
                    currentController.NavigationController = null;
                    currentController.navigationStack.Clear();
                }
            }
        }

        public List<TSNavigationController> GetAllNavigationControllersInside ( TSNavigationController navigationController)
        {
            List<TSNavigationController> navigationControllers = new List<TSNavigationController>();
            navigationControllers = GetAllNavigationControllersRecursive(navigationController, navigationControllers);
            return navigationControllers;
        }
        public List<TSNavigationController> GetAllNavigationControllersRecursive( TSNavigationController owner, List<TSNavigationController> navigationControllers)
        {
            for ( int i = owner.navigationStack.Count - 1; i >= 0; i--)
            {
                TSNavigationController currentNavi = owner.navigationStack[i] as TSNavigationController;
                if ( currentNavi != null )
                {
                    navigationControllers.Add( currentNavi );
                    currentNavi.GetAllNavigationControllersRecursive( currentNavi, navigationControllers);
                }
            }
            return navigationControllers;
        }

        /// <summary>
        /// Routine for popping to the root viewcontroller in this navigation controller.
        /// </summary>
        /// <returns>The to root view controller routine.</returns>
        /// <param name="animated">If set to <c>true</c> animated.</param>
        private IEnumerator PopToRootViewControllerRoutine( bool animated )
        {
            if ( navigationStack.Count == 0 || ( NavigationController != null && navigationStack.Count == 1 ) )
            {
                FENRIREXDebug.LogWarning("Attempting to pop to rootViewController with nothing on the stack!");
                SetIsInTransition(false);
                HandleNextQueueItem();
                yield break;
            }
            if ( rootViewController == null )
            {
                FENRIREXDebug.LogWarning("Attempting to pop to rootViewController but no rootViewController available!");
                SetIsInTransition(false);
                HandleNextQueueItem();
                yield break;
            }
            yield return StartCoroutine( TransitionOutNavigationControllerRoutine(this, animated));
            //set all UI to nonactive in stack, make sure the view states are all nulled as well
            PopAllFromStack();
            //Stay on this navigation controller
            if ( NavigationController != null )
            {
                navigationStack.Add( rootViewController );
                rootViewController.NavigationController = this;
            }
            //Transition In New Item
            rootViewController.ViewWillAppear(animated);
            if ( animated )
            {
                yield return rootViewController.StartTransitionIn(animated);
            }
            else
            {
                rootViewController.StartTransitionIn(animated);
            }
            //Finished Push
            SetIsInTransition(false);
            rootViewController.ViewDidAppear(animated);
            HandleNextQueueItem();
        }
        /// <summary>
        /// Pops off the current view controller and pushes a new one.
        /// </summary>
        /// <param name="newViewcontroller">New view controller.</param>
        /// <param name="animated">If set to <c>true</c> animated.</param>
        public Coroutine PopAndPushViewController( TSViewController newViewcontroller, bool animated = true )
        {
            if( IsInTransition )
            {
                if ( allowTransitionQueueing )
                {
                    transitionQueue.Add( new TransitionCommand( TransitionCommand.TransitionType.PopAndPush, newViewcontroller, animated) );
                    FENRIREXDebug.Log("Adding " + transitionQueue[transitionQueue.Count - 1].transitionType + " to queue");
                }
                else
                {
                    FENRIREXDebug.LogError("Cannot start transition during another transition!");
                }
                return null;
            }
            SetIsInTransition(true);
            return StartCoroutine( PopAndPushViewControllerRoutine( newViewcontroller, animated ) );
        }
        /// <summary>
        /// Routine for popping off the current view controller and pushing a new one.
        /// </summary>
        /// <returns>The and push view controller routine.</returns>
        /// <param name="newViewcontroller">New view controller.</param>
        /// <param name="animated">If set to <c>true</c> animated.</param>
        private IEnumerator PopAndPushViewControllerRoutine( TSViewController newViewcontroller, bool animated = true )
        {
            if ( navigationStack.Count == 0 || ( NavigationController != null && navigationStack.Count == 1 ) )
            {
                FENRIREXDebug.LogWarning("Attempting to pop and push viewController with nothing on the stack!");
                SetIsInTransition(false);
                HandleNextQueueItem();
                yield break;
            }
            if ( navigationStack.Contains( newViewcontroller ) && navigationStack[navigationStack.Count - 1] != newViewcontroller) 
            {
                FENRIREXDebug.LogWarning("Attempting to push a viewController that is already on the stack!");
                SetIsInTransition(false);
                HandleNextQueueItem();
                yield break;
            }
            if ( newViewcontroller != null && newViewcontroller.NavigationController != null && newViewcontroller.NavigationController != this)
            {
                FENRIREXDebug.LogWarning("Attempting to push a viewController that is already on a different navigationStack!");
                SetIsInTransition(false);
                HandleNextQueueItem();
                yield break;
            }
            if ( newViewcontroller == null )
            {
                FENRIREXDebug.LogWarning("Attempting to pop and push viewController but no follow-up controller available!");
                SetIsInTransition(false);
                HandleNextQueueItem();
                yield break;
            }
            //Transition out of last Item
            TSViewController lastController = TopViewController;
            lastController.NavigationController = null;
            lastController.ViewWillDisappear(animated);
            if ( animated )
            {
                yield return lastController.StartTransitionOut(animated);
            }
            else
            {
                lastController.StartTransitionOut(animated);
            }
            lastController.ViewDidDisappear(animated);
            lastController.gameObject.SetActive(false);
            //Remove last controller to stack
            navigationStack.Remove( lastController );

            //Add in the new ViewController
            navigationStack.Add( newViewcontroller );
            TSViewController nextController = newViewcontroller;//Transition In New Item
            nextController.NavigationController = this;
            if ( navigationStack.Count > 0 )
            {
                nextController = TopViewController;
            }

            nextController.ViewWillAppear(animated);
            if ( animated )
            {
                yield return nextController.StartTransitionIn(animated);
            }
            else
            {
                nextController.StartTransitionIn(animated);
            }

            SetIsInTransition(false);
            nextController.ViewDidAppear(animated);
            HandleNextQueueItem();
        }
        /// <summary>
        /// Pops to a specific viewcontroller in the navigation stack of this navigation controller.
        /// </summary>
        /// <param name="viewController">View controller.</param>
        /// <param name="animated">If set to <c>true</c> animated.</param>
        public Coroutine PopToViewController( TSViewController viewController, bool animated = true )
        {
            if( IsInTransition )
            {
                if ( allowTransitionQueueing )
                {
                    transitionQueue.Add( new TransitionCommand( TransitionCommand.TransitionType.PopToVC, viewController, animated) );
                    FENRIREXDebug.Log("Adding " + transitionQueue[transitionQueue.Count - 1].transitionType + " to queue");
                }
                else
                {
                    FENRIREXDebug.LogError("Cannot start transition during another transition!");
                }
                return null;
            }
            SetIsInTransition(true);
            return StartCoroutine( PopToViewControllerRoutine( viewController, animated ) );
        }

        private void  PopAllFromStack ()
        {
            for ( int i = navigationStack.Count - 1; i >= 0; i--)
            {
                navigationStack[i].NavigationController = null;
                TSNavigationController currentNavigationController = navigationStack[i] as TSNavigationController;
                if ( currentNavigationController != null )
                {
                    currentNavigationController.PopAllFromStack();
                }
                navigationStack.RemoveAt(i);
            }
        }
        /// <summary>
        /// Routine for popping to a specific viewcontroller in the navigation stack of this navigation controller.
        /// </summary>
        /// <returns>The to view controller routine.</returns>
        /// <param name="viewController">View controller.</param>
        /// <param name="animated">If set to <c>true</c> animated.</param>
        private IEnumerator PopToViewControllerRoutine( TSViewController viewController, bool animated = true)
        {
            if ( !navigationStack.Contains( viewController ) )
            {
                FENRIREXDebug.LogWarning("Attempting to pop to view controller but this view controller is not found on the stack!");
                SetIsInTransition(false);
                HandleNextQueueItem();
                yield break;
            }
            //Transition out of last Item
            TSViewController lastController = TopViewController;
            lastController.ViewWillDisappear(animated);
            if ( animated )
            {
                yield return lastController.StartTransitionOut(animated);
            }
            else
            {
                lastController.StartTransitionOut(animated);
            }
            lastController.ViewDidDisappear(animated);
            lastController.gameObject.SetActive(false);
            //Remove last controller to stack
            for ( int i = navigationStack.Count - 1; i >= 0; i-- )
            {
                if ( navigationStack[i] == viewController)
                {
                    break;
                }
                navigationStack[i].NavigationController = null;
                TSNavigationController currentNavigationController = navigationStack[i] as TSNavigationController;
                if ( currentNavigationController != null )
                {
                    currentNavigationController.PopAllFromStack();
                }
                navigationStack.RemoveAt(i);
            }
            viewController.ViewWillAppear(animated);
            if ( animated )
            {
                yield return viewController.StartTransitionIn(animated);
            }
            else
            {
                viewController.StartTransitionIn(animated);
            }

            SetIsInTransition(false);
            viewController.ViewDidAppear(animated);
            HandleNextQueueItem();
        }

        /// <summary>
        /// Handles the next queue item.
        /// </summary>
        private void HandleNextQueueItem()
        {
            if ( IsInTransition )
            {
                return;
            }
            if ( transitionQueue.Count == 0)
            {
                return;
            }
            TransitionCommand transitionCommand = transitionQueue[0];
            transitionQueue.RemoveAt(0);
            switch ( transitionCommand.transitionType )
            {
                case TransitionCommand.TransitionType.Push:
                    TSViewController transitionCommandVC = transitionCommand.baseViewController as TSViewController;
                    if ( transitionCommandVC != null)
                    {
                        PushViewController( transitionCommandVC, transitionCommand.animated);
                    }
                    else
                    {
                        TSNavigationController transitionCommandNVC = transitionCommand.baseViewController as TSNavigationController;
                        if ( transitionCommandNVC != null)
                        {
                            PushNavigationController( transitionCommandNVC, transitionCommand.animated);
                        }
                    }
                    break;
                case TransitionCommand.TransitionType.Pop:
                    PopViewController( transitionCommand.animated);
                    break;
                case TransitionCommand.TransitionType.PopToRoot:
                    PopToRootViewController( transitionCommand.animated);
                    break;
                case TransitionCommand.TransitionType.PopAndPush:
                    PopAndPushViewController( transitionCommand.baseViewController as TSViewController, transitionCommand.animated);
                    break;
                case TransitionCommand.TransitionType.PopToVC:
                    PopToViewController( transitionCommand.baseViewController as TSViewController, transitionCommand.animated);
                    break;
                case TransitionCommand.TransitionType.PushNavigation:
                    PushNavigationController( transitionCommand.baseViewController as TSNavigationController, transitionCommand.transitionOutCurrent, transitionCommand.animated);
                    break;
                case TransitionCommand.TransitionType.PopNavigation:
                    PopNavigationController( transitionCommand.animated);
                    break;
            }
        }
        #endregion
    }
}
