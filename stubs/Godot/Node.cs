// Stand-in for the Godot 3 engine's C# API: the node tree, the scene tree with its frame loop and
// input propagation, and the root viewport.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Godot
{
    public class Node : Object
    {
        private readonly List<Node> _children = new List<Node>();
        private Node _parent;
        private bool _readyDone;
        internal SceneTree Tree;
        private static readonly List<Node> _queuedForFree = new List<Node>();

        public string Name { get; set; }

        public Node()
        {
            Name = GetType().Name;
        }

        public virtual void _EnterTree() { }
        public virtual void _Ready() { }
        public virtual void _Process(float delta) { }
        public virtual void _Input(InputEvent @event) { }
        public virtual void _UnhandledInput(InputEvent @event) { }

        internal bool IsInsideTree => Tree != null;
        internal IReadOnlyList<Node> Children => _children;

        public void AddChild(Node node, bool legibleUniqueName = false)
        {
            // A node that already has a parent is moved here; Godot refuses to add it and prints
            // an error.
            node._parent?.RemoveChild(node);
            node._parent = this;
            // A clashing name gets the child count appended here whatever legibleUniqueName says;
            // Godot generates an @-wrapped name unless that flag asks for a readable one.
            if (_children.Any(inItem => inItem.Name == node.Name))
                node.Name = node.Name + _children.Count;
            _children.Add(node);
            if (IsInsideTree)
            {
                node._enterTree(Tree);
                node._readyRecursive();
            }
        }

        private void _enterTree(SceneTree inTree)
        {
            Tree = inTree;
            inTree.Guard(_EnterTree);
            foreach (var tmpChild in _children.ToArray())
            {
                if (tmpChild._parent == this && !tmpChild.IsInsideTree)
                    tmpChild._enterTree(inTree);
            }
        }

        private void _readyRecursive()
        {
            foreach (var tmpChild in _children.ToArray())
            {
                if (tmpChild.IsInsideTree)
                    tmpChild._readyRecursive();
            }
            if (!_readyDone && IsInsideTree)
            {
                _readyDone = true;
                Tree.Guard(_Ready);
            }
        }

        private void _exitTree()
        {
            Tree = null;
            foreach (var tmpChild in _children)
                tmpChild._exitTree();
        }

        public void RemoveChild(Node node)
        {
            if (_children.Remove(node))
            {
                node._parent = null;
                node._exitTree();
            }
        }

        public Node GetChild(int idx)
        {
            return idx >= 0 && idx < _children.Count ? _children[idx] : null;
        }

        public T GetChild<T>(int idx) where T : class
        {
            return (T)(object)GetChild(idx);
        }

        public Collections.Array GetChildren()
        {
            var tmpArray = new Collections.Array();
            foreach (var tmpChild in _children)
                tmpArray.Add(tmpChild);
            return tmpArray;
        }

        public Node GetParent()
        {
            return _parent;
        }

        public T GetParent<T>() where T : class
        {
            return (T)(object)_parent;
        }

        public Node GetNode(NodePath path)
        {
            // Only a direct child's exact name matches here; Godot also follows paths with
            // slashes, .. and /root, and prints an error when nothing is found.
            return _children.FirstOrDefault(inItem => inItem.Name == path.ToString());
        }

        public SceneTree GetTree()
        {
            return Tree;
        }

        public Viewport GetViewport()
        {
            return Tree?.Root;
        }

        /// <summary>
        /// The node leaves its parent and is freed at the end of the current frame.
        /// </summary>
        public void QueueFree()
        {
            if (!_queuedForFree.Contains(this))
                _queuedForFree.Add(this);
        }

        internal static void FlushQueuedFree()
        {
            var tmpList = _queuedForFree.ToArray();
            _queuedForFree.Clear();
            foreach (var tmpNode in tmpList)
            {
                if (!tmpNode.IsFreed)
                    tmpNode.Free();
            }
        }

        public override void Free()
        {
            _parent?.RemoveChild(this);
            _freeRecursive();
        }

        private void _freeRecursive()
        {
            foreach (var tmpChild in _children.ToArray())
                tmpChild._freeRecursive();
            _children.Clear();
            base.Free();
        }

        internal void CollectInTreeOrder(List<Node> inList)
        {
            inList.Add(this);
            foreach (var tmpChild in _children)
                tmpChild.CollectInTreeOrder(inList);
        }
    }

    public class Viewport : Node
    {
        internal Vector2 MousePosition;

        [Signal]
        public delegate void size_changed();

        public Vector2 Size { get; set; }

        public Vector2 GetMousePosition()
        {
            return MousePosition;
        }
    }

    /// <summary>
    /// The main loop: runs frames over the tree under its root viewport, passes input down and
    /// swaps the current scene on ChangeScene at the end of a frame.
    /// </summary>
    public class SceneTree : MainLoop
    {
        internal static SceneTree Current;
        internal Node CurrentScene;
        private string _pendingScene;
        private readonly Queue<DateTime> _frameTimes = new Queue<DateTime>();
        private static readonly Dictionary<(Type, string), bool> _overrideCache = new Dictionary<(Type, string), bool>();

        /// <summary>
        /// Errors raised by the game's callbacks; like the engine, a failing callback is reported and
        /// the loop goes on.
        /// </summary>
        internal readonly List<Exception> Errors = new List<Exception>();

        public Viewport Root { get; } = new Viewport { Name = "root" };

        internal SceneTree()
        {
            Current = this;
            Root.Tree = this;
            Root.Size = OS.WindowSize;
        }

        public Error ChangeScene(string path)
        {
            // Always returns Ok here and loads nothing until the frame ends; Godot loads the scene
            // at once and returns an error when it cannot.
            _pendingScene = path;
            return Error.Ok;
        }

        internal void SetScene(string inPath)
        {
            CurrentScene?.Free();
            CurrentScene = ResourceLoader.Load<PackedScene>(inPath).Instance();
            Root.AddChild(CurrentScene);
        }

        internal void Guard(Action inAction)
        {
            try
            {
                inAction();
            }
            catch (Exception tmpException)
            {
                Errors.Add(tmpException);
                Console.Error.WriteLine("ERROR: " + tmpException);
            }
        }

        /// <summary>
        /// Whether the node's script overrides the callback; others are not called, which keeps the
        /// thousands of map sprites out of each frame.
        /// </summary>
        private static bool _overrides(Node inNode, string inMethod)
        {
            var tmpKey = (inNode.GetType(), inMethod);
            if (!_overrideCache.TryGetValue(tmpKey, out var tmpResult))
            {
                tmpResult = inNode.GetType().GetMethods().Any(inItem => inItem.Name == inMethod && inItem.DeclaringType != typeof(Node));
                _overrideCache[tmpKey] = tmpResult;
            }
            return tmpResult;
        }

        internal List<Node> NodesInTreeOrder()
        {
            var tmpList = new List<Node>();
            Root.CollectInTreeOrder(tmpList);
            return tmpList;
        }

        internal void Frame(float inDelta)
        {
            foreach (var tmpNode in NodesInTreeOrder().Where(inItem => _overrides(inItem, "_Process")))
            {
                if (tmpNode.IsInsideTree && !tmpNode.IsFreed)
                    Guard(() => tmpNode._Process(inDelta));
            }
            Node.FlushQueuedFree();
            if (_pendingScene != null)
            {
                var tmpPath = _pendingScene;
                _pendingScene = null;
                Guard(() => SetScene(tmpPath));
            }
            var tmpNow = DateTime.Now;
            _frameTimes.Enqueue(tmpNow);
            while (_frameTimes.Peek() < tmpNow.AddSeconds(-1))
                _frameTimes.Dequeue();
        }

        internal int FramesInLastSecond => _frameTimes.Count;

        /// <summary>
        /// _Input on every node from the last in tree order to the first, then the control under
        /// the pointer, and only when no control took it, _UnhandledInput.
        /// </summary>
        internal void Input(InputEvent inEvent, Control inGuiTarget = null)
        {
            if (inEvent is InputEventMouse tmpMouse)
                Root.MousePosition = tmpMouse.Position;
            var tmpNodes = NodesInTreeOrder();
            tmpNodes.Reverse();
            foreach (var tmpNode in tmpNodes.Where(inItem => _overrides(inItem, "_Input")))
            {
                if (tmpNode.IsInsideTree && !tmpNode.IsFreed)
                    Guard(() => tmpNode._Input(inEvent));
            }
            // Here the GUI target always takes the event, whatever its MouseFilter, and no
            // callback can mark an event handled; in Godot, Pass lets it go on to parents and
            // SetInputAsHandled stops propagation.
            if (inGuiTarget != null)
            {
                Guard(() => inGuiTarget.GuiInput(inEvent));
                return;
            }
            foreach (var tmpNode in tmpNodes.Where(inItem => _overrides(inItem, "_UnhandledInput")))
            {
                if (tmpNode.IsInsideTree && !tmpNode.IsFreed)
                    Guard(() => tmpNode._UnhandledInput(inEvent));
            }
        }
    }
}
