/*
 * One node in a tree of selectable tests, identified by Key and shown by Title. A new node is
 * enabled, with empty children and tag lists, empty strings and an unknown coil type.
 */
using AppFrameWork;
using System.Collections.Generic;

namespace QiDataResultsModel.Models
{
    public class TestSelectionNode
    {
        public List<TestSelectionNode> Children;

        public string Key;

        public string Title;

        public bool Enable;

        public string TestNotification;
        public CoilType CoilType;
        public string CoilPosition;

        public List<string> AdditionalTags; 

        public TestSelectionNode()
        {
            Key = "";
            Title = "";
            Children = new List<TestSelectionNode>();
            TestNotification = "";
            Enable = true;
            AdditionalTags = new List<string>();
            CoilType = CoilType.Unknown;
            CoilPosition = "";
        }
    }
}
