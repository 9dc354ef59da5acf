/*
 * Holds compliance test results as a serializable tree and lists the MPP test chapters. Each
 * QISecTest node keeps a name, a text description, a result, timing and child tests. AddTest
 * copies each child's result onto its parent. MPP_TestChapater labels each chapter with a
 * Description attribute.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;



using AppFrameWork;

namespace QiDataResultsModel
{
    [Serializable]
    public class QISecTest
    {
        public double StartTime;
        public double StopTime;
        public string TestName = "";
        public string TestDesc = "";
        /// <summary>
        /// Starts as NOT_RUN unless the constructor gets another value; UpdateTestResult leaves it
        /// fixed once it is NotTested.
        /// </summary>
        private TestResult TestResult = TestResult.NOT_RUN;
        public List<QISecTest> TestList = new List<QISecTest>();
        /// <summary>
        /// Null only for objects built without the constructor, which always gives a fresh list.
        /// </summary>
        public List<int> MsgRefList = null;
        public int ProtCaptureIndex = -1;
        public QISecTest(string name, string desc, TestResult res = TestResult.NOT_RUN)
        {
            this.TestName = name;
            this.TestDesc = desc;
            this.TestResult = res;
            this.TestList = new List<QISecTest>();
            this.MsgRefList = new List<int>();
            this.ProtCaptureIndex = -1;
        }

        public string GetTestDetails()
        {
            string res;
            // Builds "name:, RESULT#:, desc"; TestResult here is the field, not the type.
            res = this.TestName + ":, " + TestResult.ToString() + "#:, ";

            res += this.TestDesc;
            return res;
        }

        public TestResult GetTestResult()
        {
            return this.TestResult;
        }
        public string GetTestDesc()
        {
            string res;
            res = this.TestDesc;
            return res;
        }
        /// <summary>
        /// Appends with a newline separator, so "A" plus "B" gives "A\nB"; an empty string leaves
        /// the text unchanged. The capture index is overwritten on every call, so the default
        /// resets it to -1.
        /// </summary>
        public void UpdateTestDesc(string  strTesDesc, int iProtCaptureIndex=-1)
        {
           if(strTesDesc!="")
            {
                if (this.TestDesc != "")
                    this.TestDesc += "\n";
                this.TestDesc += strTesDesc;
            }
           this.ProtCaptureIndex = iProtCaptureIndex;
        }
        public void UpdateTestDesc(string strTesDesc, double startTime, double stopTime=0)
        {
            // Uses the default capture index, so this overload also resets ProtCaptureIndex to -1.
            UpdateTestDesc(strTesDesc);
            this.StopTime = stopTime;
            this.StartTime = startTime;
        }
        public void UpdateTestResult(TestResult res)
        {
            if (this.TestResult == TestResult.NotTested)
                return;
            else
                this.TestResult = res;
        }

        public void AddTest(QISecTest test)
        {
            // The parent takes the result of the latest child added rather than a combined result,
            // unless it is NotTested.
            this.UpdateTestResult(test.GetTestResult());
            this.TestList.Add(test);

        }
    };
    /// <summary>
    /// Implicit values follow declaration order, so inserting a member shifts the numbers of those
    /// after it.
    /// </summary>
    public enum MPP_TestChapater
    {
        [Description("MPP protocol V3")]
        [Category("")]
        MPP_protocol_version_3,
        [Description("Self Declaration Form")]
        TD_1_3,
        [Description("Magnetic Requirements")]
        TD_1_5,
        [Description("Digital Ping")]
        TD_1_6,
        [Description("Power Delivery Requirements")]
        TD_1_7,
        [Description("MPP Legacy Receivers")]
        TD_1_8,
        [Description("Communication Physical requirements")]
        TD_1_9,
        [Description("General Comms Test")]
        TD_1_10_1,
        [Description("Ping and Configuration Phase")]
        TD_1_10_2,
        [Description("Negotiation Phase")]
        TD_1_10_3,
        [Description("PowerTransferPhase")]
        TD_1_10_4,
        [Description("Cloak Phase")]
        TD_1_10_5,
        [Description("Extended Data Stream")]
        TD_1_10_6,
        [Description("Other MPP Test")]
        TD_1_10_7,
        [Description("Pre-power transfer test")]
        TD_1_12_1,
        [Description("In-power transfer test")]
        TD_1_12_2,
        [Description("Authentication")]
        TD_9,
        [Description("Ver 2.0 PTx compliance test")]
        TD_6_2,
        [Description("OCP Test cases")]
        TD_1_7_8
    };
}
