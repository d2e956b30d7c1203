namespace Poker.UniversalPokerInterface
{
    /// <summary>
    /// This enum gives the kinds of nodes found in a solved game tree.
    /// </summary>
    public enum NodeType
    {
        /// <summary>
        /// identifies the root node of the tree
        /// </summary>
        ROOT = 0,
        /// <summary>
        /// identifies the OOP decision node in the tree
        /// </summary>
        OOP_DEC = 1,
        /// <summary>
        /// identifies the IP decision node in the tree
        /// </summary>
        IP_DEC = 2,
        /// <summary>
        /// identifies the split node after which the tree branches out per runout
        /// </summary>
        SPLIT_NODE = 3,
        /// <summary>
        /// identifies the end node of the tree. nothing should come after this node
        /// </summary>
        END_NODE = 4,
        PLAYER_OOP = OOP_DEC,
        PLAYER_IP = IP_DEC,
        SPLIT = SPLIT_NODE,
        TERMINAL = END_NODE,
    }
}
