/*
 * Builds the profiles that a project's points allow and that the project does not have yet.
 * MakeProfiles asks JudgeProfilesFromPoints which profile names the points support. It skips each
 * name that an existing profile already matches through ProfileName, and has MakeProfile build the
 * rest. MakeProfile resolves an IProfile from the app container, copies in the named points and
 * adds a fixed set of assist points from one of the Make…AssistPoint methods, each point built by
 * MakeAssistPoint. A flip flag becomes a factor of -1 that multiplies the assist points' x values.
 */
using System;
using System.Collections.Generic;
using TelsaDex.Model;
using TelsaDex.Common.PhysicalQuantity;
using TelsaDex.Util.Widget;
using System.Linq;
using Microsoft.Practices.Unity;
using TelsaDex.App;
namespace TelsaDex.BLL
{
	internal static class ProfilesFactory
	{
		/// <summary>
		/// Returns true only if at least one new profile was built. Only the new profiles go into
		/// profiles; project.Profiles is not changed here.
		/// </summary>
		public static bool MakeProfiles (TelsaDex.Model.ICephProject project, ref List<TelsaDex.Model.IProfile> profiles, bool isFlip)
		{
			bool ret = false;
			IList<string> names = JudgeProfilesFromPoints (project.Points);   
			// Assigning here drops whatever list the caller passed in, so profiles holds only what
			// this call builds.
			profiles = new List<IProfile> ();
            //make new profiles
            foreach (var name in names)
            {
                // Duplicates are found by name: an existing profile matches when its sorted point
                // texts joined together equal the candidate name. For example, points A, ANS and
                // PNS give "AANSPNS", so a profile with the same set of points is not built twice.
                if(project.Profiles.Where(e=>e.ProfileName()==name).Count() == 0)
                {
                    ret = true;
                    profiles.Add(ProfilesFactory.MakeProfile(name, project.Points,isFlip));
                }
            }
            return ret;
		}

        /// <summary>
        /// Lists candidate names in a fixed order. A multi-point name is added only when all of its
        /// point texts are present, which lets MakeProfile call First on each text without
        /// throwing. Each name is written to equal its point texts sorted and joined, so
        /// ProfileName can match it.
        /// </summary>
        static IList<string> JudgeProfilesFromPoints (IList<ICephPoint> pts)
		{
			IList<string> names = new List<string> ();

			// Any number of matches above zero counts as present, so repeated texts are accepted
			// and MakeProfile takes the first match.
			if (pts.Where (e => e.PointMeta.Text == "S").Count () != 0) {
				names.Add ("S");
			}

			if (pts.Where (e => e.PointMeta.Text == "P").Count () != 0) {
				names.Add ("P");
			}

			if (pts.Where (e => e.PointMeta.Text == "N").Count () != 0) {
				names.Add ("N");
			}
			if (pts.Where (e => e.PointMeta.Text == "Or").Count () != 0) {
				names.Add ("Or");
			}

			if (pts.Where (e => e.PointMeta.Text == "UI").Count () != 0) {
				if (pts.Where (e => e.PointMeta.Text == "UIA").Count () != 0) {
					names.Add ("UIUIA");
				}
			}

			if (pts.Where (e => e.PointMeta.Text == "LI").Count () != 0) {
				if (pts.Where (e => e.PointMeta.Text == "LIA").Count () != 0) {
					names.Add ("LILIA");
				}
			}

			if (pts.Where (e => e.PointMeta.Text == "PNS").Count () != 0) {
				if (pts.Where (e => e.PointMeta.Text == "ANS").Count () != 0) {
					if (pts.Where (e => e.PointMeta.Text == "A").Count () != 0) {
						names.Add ("AANSPNS");
					}
				}
			}

			if (pts.Where (e => e.PointMeta.Text == "B").Count () != 0) {
				if (pts.Where (e => e.PointMeta.Text == "Po").Count () != 0) {
					if (pts.Where (e => e.PointMeta.Text == "Gn").Count () != 0) {
						if (pts.Where (e => e.PointMeta.Text == "Me").Count () != 0) {
							names.Add ("BGnMePo");
						}
					}
				}
			}

			// Me is also required by BGnMePo above, so one Me point can serve both profiles.
			if (pts.Where (e => e.PointMeta.Text == "Ar").Count () != 0) {
				if (pts.Where (e => e.PointMeta.Text == "Go’").Count () != 0) {
					if (pts.Where (e => e.PointMeta.Text == "T2").Count () != 0) {
						if (pts.Where (e => e.PointMeta.Text == "Me").Count () != 0) {
							names.Add ("ArGo’MeT2");
						}
					}
				}
			}
			return names;
		}

		/// <summary>
		/// Builds the duplicate-check key by joining point texts in sorted order, so the order in
		/// which points were added does not matter. A profile with no points gives an empty string.
		/// </summary>
		static string ProfileName (this IProfile profile)
		{
			string name = string.Empty;
			foreach (var point in profile.CephPoints.OrderBy (e => e.PointMeta.Text)) {
				name += point.PointMeta.Text;
			}
			return name;
		}

		/// <summary>
		/// An id not listed here yields a resolved profile with no points. Points are added in the
		/// listed order, not in the sorted name order, e.g. PNS, ANS, A for "AANSPNS".
		/// </summary>
		static IProfile MakeProfile (string id, IList<ICephPoint> points,bool isFlip)
		{
			IProfile ret = TelsaDexApp.GetMainContainer ().Resolve<IProfile> ();
            // fact is 1 normally and -1 when isFlip. For S's first assist point, flipping turns x
            // = -30 * -1 into 30, while y stays 30.
            int fact = 1;
            if (isFlip)
            {
                fact = -1;
            }
			if (id == "S") {
                ICephPoint p = points.Where(e => e.PointMeta.Text == "S").First();
                ret.CephPoints.Add(p); 

				MakeSAssistPoint (ret, fact);
			} else if (id == "P") {
                ICephPoint p = points.Where(e => e.PointMeta.Text == "P").First();
                ret.CephPoints.Add(p);
                MakePAssistPoint(ret, fact);
			} else if (id == "N") {
                ICephPoint p = points.Where(e => e.PointMeta.Text == "N").First();
                ret.CephPoints.Add(p);
                MakeNAssistPoint(ret, fact);
			} else if (id == "Or") {
                ICephPoint p = points.Where(e => e.PointMeta.Text == "Or").First();
                ret.CephPoints.Add(p);
                MakeOrAssistPoint(ret, fact);
			} else if (id == "UIUIA") {
				// UIUIA and LILIA get only their two points and no assist points.
				ICephPoint p = points.Where (e => e.PointMeta.Text == "UI").First ();
				ret.CephPoints.Add (p);
				p = points.Where (e => e.PointMeta.Text == "UIA").First ();
				ret.CephPoints.Add (p);
			} else if (id == "LILIA") {
				ICephPoint p = points.Where (e => e.PointMeta.Text == "LI").First ();
				ret.CephPoints.Add (p);
				p = points.Where (e => e.PointMeta.Text == "LIA").First ();
				ret.CephPoints.Add (p);
			} else if (id == "AANSPNS") {
				ICephPoint p = points.Where (e => e.PointMeta.Text == "PNS").First ();
				ret.CephPoints.Add (p);
				p = points.Where (e => e.PointMeta.Text == "ANS").First ();
				ret.CephPoints.Add (p);
				p = points.Where (e => e.PointMeta.Text == "A").First ();
				ret.CephPoints.Add (p);
				MakePNSANSAAssistPoint (ret, fact);
            }
            else if (id == "BGnMePo")
            {
				ICephPoint p = points.Where (e => e.PointMeta.Text == "B").First ();
				ret.CephPoints.Add (p);
				p = points.Where (e => e.PointMeta.Text == "Po").First ();
				ret.CephPoints.Add (p);
				p = points.Where (e => e.PointMeta.Text == "Gn").First ();
				ret.CephPoints.Add (p);
				p = points.Where (e => e.PointMeta.Text == "Me").First ();
				ret.CephPoints.Add (p);

				MakeBPoGnMeAssistPoint (ret, fact);
            }
            else if (id == "ArGo’MeT2")
            {
				ICephPoint p = points.Where (e => e.PointMeta.Text == "Ar").First ();
				ret.CephPoints.Add (p);
				p = points.Where (e => e.PointMeta.Text == "Go’").First ();
				ret.CephPoints.Add (p);
				p = points.Where (e => e.PointMeta.Text == "T2").First ();
				ret.CephPoints.Add (p);
				p = points.Where (e => e.PointMeta.Text == "Me").First ();
				ret.CephPoints.Add (p);

				MakeArGoT2MeAssistPoint (ret,fact);
			}
            return ret;
		}

		/// <summary>
		/// In every assist method only the x value is scaled by fact; the y value never is. The
		/// third argument becomes Sequence, numbered from 0 upward in call order.
		/// </summary>
		static void MakeArGoT2MeAssistPoint (this IProfile pf, int fact)
		{
            pf.AssistPoints.Add(MakeAssistPoint(0 , -15.0 , 0));
            pf.AssistPoints.Add(MakeAssistPoint(-8 *fact, -85.0 , 1));
            pf.AssistPoints.Add(MakeAssistPoint(-10 * fact, -30.0 , 2));
            pf.AssistPoints.Add(MakeAssistPoint(20 * fact, 10.0 , 3));
            pf.AssistPoints.Add(MakeAssistPoint(60 * fact, 35.0 , 4));
            pf.AssistPoints.Add(MakeAssistPoint(-40 * fact, -12.0, 5));
		}

        static void MakeBPoGnMeAssistPoint(this IProfile pf, int fact)
        {
            pf.AssistPoints.Add(MakeAssistPoint(10 * fact, -17.0, 0));
            pf.AssistPoints.Add(MakeAssistPoint(-5 * fact, -12.0, 1));
            pf.AssistPoints.Add(MakeAssistPoint(-6 * fact, -25.0, 2));
            pf.AssistPoints.Add(MakeAssistPoint(-1 * fact, -40.0, 3));
            pf.AssistPoints.Add(MakeAssistPoint(6 * fact, -55.0, 4));
            pf.AssistPoints.Add(MakeAssistPoint(18 * fact, -70.0, 5));
        }

        /// <summary>
        /// Twelve assist points with sequences 0 to 11; the literal 05 is simply 5.
        /// </summary>
        static void MakePNSANSAAssistPoint(this IProfile pf, int fact)
        {
            pf.AssistPoints.Add(MakeAssistPoint(120 * fact, 50.0, 0));
            pf.AssistPoints.Add(MakeAssistPoint(105* fact, 35.0, 1));
            pf.AssistPoints.Add(MakeAssistPoint(85* fact, 18.0, 2));
            pf.AssistPoints.Add(MakeAssistPoint(40* fact, 10.0, 3));
            pf.AssistPoints.Add(MakeAssistPoint(10* fact, 5.0, 4));
            pf.AssistPoints.Add(MakeAssistPoint(15* fact, -1.0, 05));
            pf.AssistPoints.Add(MakeAssistPoint(50* fact,2.0,6));
            pf.AssistPoints.Add(MakeAssistPoint(90* fact,-1.0,7));
            pf.AssistPoints.Add(MakeAssistPoint(-20 * fact, -10.0, 8));
            pf.AssistPoints.Add(MakeAssistPoint(-10 * fact, -5.0, 9));
            pf.AssistPoints.Add(MakeAssistPoint(-1 * fact, 15.0, 10));
            pf.AssistPoints.Add(MakeAssistPoint(5 * fact, 15.0, 11));
       }

        static void MakeOrAssistPoint(this IProfile pf, int fact)
        {
            pf.AssistPoints.Add(MakeAssistPoint(-10 * fact,-76.0,0));
            pf.AssistPoints.Add(MakeAssistPoint(-18 * fact, -50.0, 1));
            pf.AssistPoints.Add(MakeAssistPoint(-14 * fact, -20.0, 2));
            pf.AssistPoints.Add(MakeAssistPoint(5 * fact, -10.0, 3));
        }

        static void MakeNAssistPoint(this IProfile pf, int fact)
        {
            pf.AssistPoints.Add(MakeAssistPoint(14 * fact, -50.0, 0));
            pf.AssistPoints.Add(MakeAssistPoint(8 * fact, -25.0, 1));
            pf.AssistPoints.Add(MakeAssistPoint(-14 * fact, 20.0, 2));
            pf.AssistPoints.Add(MakeAssistPoint(18 * fact, 52.0, 3));
            pf.AssistPoints.Add(MakeAssistPoint(2 * fact, 26.0, 4));
        }

        static void MakePAssistPoint(this IProfile pf, int fact)
        {
            pf.AssistPoints.Add(MakeAssistPoint(-10 * fact, 4.0, 0));
            pf.AssistPoints.Add(MakeAssistPoint(-15 * fact, 15.0, 1));
            pf.AssistPoints.Add(MakeAssistPoint(-10 * fact, 26.0, 2));
            pf.AssistPoints.Add(MakeAssistPoint(0, 30.0, 3));
            pf.AssistPoints.Add(MakeAssistPoint(10 * fact, 26.0, 4));
            pf.AssistPoints.Add(MakeAssistPoint(15 * fact, 15.0, 5));
            pf.AssistPoints.Add(MakeAssistPoint(10 * fact, 4.0, 6));
        }

		static void MakeSAssistPoint (this IProfile pf, int fact)
		{
            pf.AssistPoints.Add(MakeAssistPoint(-30 * fact, 30.0, 0));
            pf.AssistPoints.Add(MakeAssistPoint(-21 * fact, 10.0, 1));
            pf.AssistPoints.Add(MakeAssistPoint(-21 * fact, -8.0, 2));
            pf.AssistPoints.Add(MakeAssistPoint(-14 * fact, -15.0, 3));
            pf.AssistPoints.Add(MakeAssistPoint(-12 * fact, -6.0, 4));
            pf.AssistPoints.Add(MakeAssistPoint(-13 * fact, 7.0, 5));
            pf.AssistPoints.Add(MakeAssistPoint(-3 * fact, 14.0, 6));
            pf.AssistPoints.Add(MakeAssistPoint(10 * fact, 7.0, 7));
            pf.AssistPoints.Add(MakeAssistPoint(16 * fact, -8.0, 8));
            pf.AssistPoints.Add(MakeAssistPoint(40 * fact, -20.0, 9));
            pf.AssistPoints.Add(MakeAssistPoint(78 * fact, -34.0, 10));
            pf.AssistPoints.Add(MakeAssistPoint(110 * fact, -50.0, 11));
            pf.AssistPoints.Add(MakeAssistPoint(145 * fact, -58.0, 12));
        }

		/// <summary>
		/// Wraps x and y in separate quantities, each created with a fresh Guid string. The number
		/// is stored in Value.X for both coordinates. The two quantities become X and Y of a
		/// resolved IPhysical2DPoint, which is set as the assist point's Location.
		/// </summary>
		static IAssistPoint MakeAssistPoint (double x, double y, int index)
		{
			IAssistPoint pt = TelsaDexApp.GetMainContainer ().Resolve<IAssistPoint> ();
			IPhysical2DPoint pdp = TelsaDexApp.GetMainContainer ().Resolve<IPhysical2DPoint> ();
            IQuantity tmpX = QuantityFactory.NewQuantityWithUnitPoint(System.Guid.NewGuid().To32DigitsString());
			tmpX.Value.X = x;
			IQuantity tmpY = QuantityFactory.NewQuantityWithUnitPoint (System.Guid.NewGuid().To32DigitsString());
			tmpY.Value.X = y;
			pdp.X = tmpX;
			pdp.Y = tmpY;
			pt.Location = pdp;
			pt.Sequence = index;
			return pt;
		}
	}
}
