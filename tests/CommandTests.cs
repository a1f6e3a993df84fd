/*
 * Runs each modelling command through the host on the sample scene, picking parts by their number,
 * and checks the placed curves against the connector coordinates kept here as fields. A placed
 * span is read as its top curve's points (Item1) and its bottom curve's points (Item2). Ends
 * compares only a curve's first and last points, so the direction a wire is drawn in is part of
 * each test. Refusals and errors are checked by the dialog text in Output and by an element count
 * that must equal a fresh scene's.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Xunit;

namespace talvirel.Tests
{
    /// <summary>The modelling buttons, run through the start program on the sample scene.</summary>
    public class CommandTests : HostTest
    {
        // The sample scene's connectors: the single arm 2, and the high (H) and low (L) sides of the double arms 3 and 4.
        static readonly XYZ S2Top = new XYZ(164.042, -8, 21.325), S2Bottom = new XYZ(164.042, -8, 17.388);
        /// <summary>
        /// On arm 3, the high side is 2 ft short of the low side in X and 1.641 ft higher. On each
        /// side, top and bottom are 3.937 ft apart. Arm 4 repeats arm 3 164.042 ft further along X,
        /// the same step that separates arm 2 from X = 0.
        /// </summary>
        static readonly XYZ H3Top = new XYZ(327.084, -8, 22.966), H3Bottom = new XYZ(327.084, -8, 19.029);
        static readonly XYZ L3Top = new XYZ(329.084, -8, 21.325), L3Bottom = new XYZ(329.084, -8, 17.388);
        static readonly XYZ H4Top = new XYZ(491.126, -8, 22.966), H4Bottom = new XYZ(491.126, -8, 19.029);
        static readonly XYZ L4Top = new XYZ(493.126, -8, 21.325);
        static readonly XYZ A5 = new XYZ(600, -8, 24.606), A6 = new XYZ(764.042, -8, 24.606);

        /// <summary>
        /// The order matters: a curve drawn from b to a fails.
        /// </summary>
        static void Ends(XYZ a, XYZ b, System.Collections.Generic.List<XYZ> points)
        {
            Near(a, points[0]);
            Near(b, points[points.Count - 1]);
        }

        /// <summary>
        /// Comparing with a fresh scene catches any net element added by a refused or failed
        /// command.
        /// </summary>
        void NothingPlaced(Document doc, string dialog)
        {
            Assert.Contains(dialog, Output.ToString());
            Assert.Equal(Scene().Elements.Count(), doc.Elements.Count());
        }

        [Theory]
        [InlineData("CatenaryDropperCommand", false)]
        [InlineData("xiaGao", true)]
        public void LowAndHighSpanTheirSideOfTheDoubleArmToTheSingleArm(string command, bool high)
        {
            var spans = Spans(Run(command, 3, 2));
            Assert.Single(spans);
            Ends(high ? H3Top : L3Top, S2Top, spans[0].Item1);
            Ends(high ? H3Bottom : L3Bottom, S2Bottom, spans[0].Item2);
        }

        [Fact]
        public void SingleSingleSpansTwoSingleArms()
        {
            var spans = Spans(Run("SingleArmCatenaryCommand", 1, 2));
            Assert.Single(spans);
            Ends(new XYZ(0, -8, 21.325), S2Top, spans[0].Item1);
            Ends(new XYZ(0, -8, 17.388), S2Bottom, spans[0].Item2);
        }

        [Fact]
        public void HighLowPairsEachHighSideWithTheOtherArmsLowSide()
        {
            // The pairs cross: arm 3's high side goes to arm 4's low side, then arm 4's high side
            // to arm 3's low side, in that order.
            var spans = Spans(Run("shuanggd", 3, 4));
            Assert.Equal(2, spans.Count);
            Ends(H3Top, L4Top, spans[0].Item1);
            Ends(H4Top, L3Top, spans[1].Item1);
        }

        [Fact]
        public void HighHighPairsHighSidesAndLowSides()
        {
            var spans = Spans(Run("shuanggg", 3, 4));
            Assert.Equal(2, spans.Count);
            Ends(H3Top, H4Top, spans[0].Item1);
            Ends(L3Top, L4Top, spans[1].Item1);
        }

        [Theory]
        [InlineData("xiaDinew", false)]
        [InlineData("xiaGaonew", true)]
        public void TiaoHangsFiveEvenDroppersFromItsSide(string command, bool high)
        {
            Document doc = Run(command, 3, 2);
            XYZ aTop = high ? H3Top : L3Top, aBottom = high ? H3Bottom : L3Bottom;
            var top = Points(Placed(doc, "承力索").Single());
            Ends(aTop, S2Top, top);
            // The messenger's middle point must hang straight below the midpoint of its two ends,
            // by 500 * Mm.
            Near(Mid(aTop, S2Top) - new XYZ(0, 0, 500 * Mm), top[1]);
            Ends(aBottom, S2Bottom, Points(Placed(doc, "接触网线").Single()));
            var droppers = Placed(doc, "整体吊弦");
            Assert.Equal(5, droppers.Count);
            HermiteSpline sag = HermiteSpline.Create(top, false);
            for (int i = 0; i < 5; i++)
            {
                // Droppers sit at sixths along the contact wire: i = 0 puts the first at 1/6 of
                // the way from aBottom to S2Bottom, and i = 4 the last at 5/6, so neither end gets
                // one.
                Near(aBottom + (S2Bottom - aBottom) * (i + 1) / 6, At(droppers[i]));
                // L must equal the dropper's distance to a Hermite spline rebuilt through the
                // messenger's points, to 9 decimal places.
                Assert.Equal(sag.Distance(At(droppers[i])), droppers[i].LookupParameter("L").AsDouble(), 9);
            }
            Assert.Empty(Placed(doc, "斜拉吊弦"));
            // A reference plane is placed and then hidden in the active view, not deleted.
            Assert.Contains(Placed(doc, "参考面").Single().Id, doc.ActiveView.Hidden);
            Assert.Empty(doc.Deleted);
        }

        [Theory]
        [InlineData("one2one", "斜拉下锚")]
        [InlineData("CatenaryCommand", "避雷线")]
        [InlineData("FeederWireCommand", "正馈线")]
        [InlineData("ReturnWireCommand", "回流线")]
        [InlineData("kuajie", "跨接线")]
        public void OneConnectorPartsAreJoinedByAStraightThreePointWire(string command, string family)
        {
            // Exactly three points, with the middle one at the midpoint of the ends, means the
            // wire is straight with no sag.
            Document doc = Run(command, 5, 6);
            var points = Points(Placed(doc, family).Single());
            Assert.Equal(3, points.Count);
            Ends(A5, A6, points);
            Near(Mid(A5, A6), points[1]);
        }

        [Fact]
        public void LightningWireRefusesAPartWithTwoConnectors()
        {
            // Part 1 has two connectors, both at X = 0 (see the single-arm test), so the pair is
            // refused.
            NothingPlaced(Run("CatenaryCommand", 1, 5), "提示: 前后两个构件每个必须只有一个连接点");
        }

        [Fact]
        public void MidAnchorTakesTheHigherConnectorOfAPartWithSeveral()
        {
            var points = Points(Placed(Run("zhongmao", 1, 6), "中锚拉线").Single());
            // The upper connector at Z 21.325 is taken, not the lower one at 17.388.
            Ends(new XYZ(0, -8, 21.325), A6, points);
        }

        [Fact]
        public void GeneralWireJoinsTheConnectorsNearestTheMiddle()
        {
            var points = Points(Placed(Run("tongyong", 3, 4), "通用线").Single());
            // The low side of arm 3 at X 329.084 and the high side of arm 4 at X 491.126 are each
            // 2 ft nearer the middle than their other side, and on each side the lower connector
            // is the one taken.
            Ends(L3Bottom, H4Bottom, points);
            Near(Mid(L3Bottom, H4Bottom), points[1]);
        }

        [Fact]
        public void GeneralWireRefusesAPartWithoutConnectors()
        {
            // Part 9 has no connectors.
            NothingPlaced(Run("tongyong", 9, 3), "提示: 选择的节点缺少连接件");
        }

        [Fact]
        public void CancelledPickShowsTheExceptionAndPlacesNothing()
        {
            // Only one pick is queued, so the second pick throws the cancel exception, whose
            // message is shown after the 发生异常 prefix.
            NothingPlaced(Run("shuanggd", 3), "发生异常: The user aborted the pick operation.");
        }

        [Fact]
        public void AboutShowsTheAuthor()
        {
            Run("AboutCommand");
            Assert.Contains("温馨提示: 作者:dorvedor", Output.ToString());
        }
    }
}
