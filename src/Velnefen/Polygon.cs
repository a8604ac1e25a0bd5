/*
 * Holds an editable outline as two parallel arrays, points and node types: type 0 marks a Bezier
 * control handle, any other value marks an anchor, and types 2 and 3 mark anchors whose two
 * handles are kept in line. Points come from a shape generator, from a caller's arrays, from
 * another polygon or from a separator-delimited string, and can be written back as that string or
 * as XML through PolygonIO. InsertPoint, RemovePoint, SetCurve and SetLine act on the selected
 * index, which in Bezier mode they first move to its owning anchor; they rebuild both arrays and
 * then call CheckNodeTypes and UpdateBounds. Set the selection through Index only after points and
 * types exist, because the setter reads types. MoveResize, ScalePoints, the flips and Rotate work
 * relative to the cached bounds, so bounds must describe the current points.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;

namespace Velnefen
{
	public class Polygon
	{
		/// <summary>
		/// Vertices in drawing order. In Bezier mode a curved segment is stored as anchor, two
		/// handles, next anchor. The segment from the last anchor back to point 0 keeps its handles
		/// at the end of the array.
		/// </summary>
		public PointF[]					points;

		/// <summary>
		/// Parallel to points and of the same length. 0 is a handle, 1 is a plain anchor, and 2 or
		/// 3 is an anchor whose handles SetPoint keeps in line: 2 mirrored, 3 opposite with each
		/// handle keeping its own length.
		/// </summary>
		public int[]				types;
		/// <summary>
		/// Cached box around the points. UpdateBounds recomputes it, and MoveResize, ScalePoints,
		/// the flips and Rotate use it as their reference frame.
		/// </summary>
		public RectangleF					bounds;

		/// <summary>
		/// Current rotation. Rotate turns the points only by the difference from this value.
		/// </summary>
		public float						angle;
		/// <summary>
		/// Within this class it only changes bounds: when set, UpdateBounds pads the box by an
		/// eighth on each side.
		/// </summary>
		private bool						curve;
		/// <summary>
		/// Only stored, copied and serialized in this class.
		/// </summary>
		private bool						closed;
		/// <summary>
		/// When false, SetCurve, SetLine, NodeType and CheckNodeTypes do nothing, and insert and
		/// remove treat every point alike.
		/// </summary>
		private bool						bezier;

		/// <summary>
		/// Selected point, or -1 when nothing is selected.
		/// </summary>
		private int					index = -1;
		/// <summary>
		/// Anchor that owns the selected point: the point itself for an anchor, a neighbouring
		/// anchor for a handle. The Bezier edits first select this anchor.
		/// </summary>
		private int					bezierindex = -1;

		//-----------------------------------------------------------------------------------
		// Polygon
		//-----------------------------------------------------------------------------------
		public Polygon( ShapeType shapeType, RectangleF rect, float a, bool c, bool cl, bool b )
		{
			points = ShapeProvider.GetShape( shapeType, rect, (double)a, c );
			bezier = b;
			// In Bezier mode the type array comes from the shape provider and must match the point
			// count; otherwise every point is a plain anchor.
			if ( bezier )
			{
				types = ShapeProvider.GetTypes( shapeType );
			}
			else
			{
				types = new int[points.Length];
				for ( int i=0; i<types.Length; i++ )
				{
					types[i] = 1;
				}
			}

			// The box is taken from rect as given, not measured from the generated points, so it
			// has no curve padding until UpdateBounds runs.
			bounds = new RectangleF( rect.X, rect.Y, rect.Width, rect.Height );
			angle = a;
			curve = c;
			closed = cl;
			// Set last, because the Index setter reads types.
			Index = 0;
		}
		
		public Polygon( PointF[] p, RectangleF rect, float a, bool c, bool cl, bool b )
		{
			// Without a type array every point becomes a plain anchor.
			int[] t = new int[p.Length];
			for ( int i=0; i<t.Length; i++ )
			{
				t[i] = 1;
			}
			Init( p, t, rect, a, c, cl, b );
		}
		public Polygon( PointF[] p, int[] t, RectangleF rect, float a, bool c, bool cl, bool b )
		{
			Init( p, t, rect, a, c, cl, b );
		}
		public Polygon( Polygon polygon )
		{
			// Init copies the arrays, so the new polygon shares no point or type storage with the
			// source.
			Init( polygon.points, polygon.types, polygon.bounds, polygon.angle, polygon.curve, polygon.closed, polygon.bezier );
		}
		public Polygon( string file )
		{
			// Open already measures bounds. Angle is reset to zero, so a later Rotate turns by the
			// full requested angle, and Index is set only after points and types are filled.
			Open( file );
			angle = 0;
			Index = 0;
			UpdateBounds();
		}

		public void Open( string file )
		{
			// The text holds the point count, then that many points, then that many types, in the
			// order Save writes them. A short or malformed list throws here, since Open catches
			// nothing. The selection is left as it was.
			string[] parts = FilterIO.Split( file );
			int pos = 0;
			int length = int.Parse( parts[pos] );
			pos++;
			points = new PointF[length];
			for ( int i=0; i<length; i++ )
			{
				points[i] = FilterIO.StringToPointF( parts[pos] );
				pos++;
			}
			types = new int[length];
			for ( int i=0; i<length; i++ )
			{
				types[i] = int.Parse( parts[pos] );
				pos++;
			}
			UpdateBounds();
		}
		public string Save()
		{
			// Produces the text Open reads: count, points, then types, with a separator after
			// every item except the last type. Any exception is swallowed and the text built so
			// far is returned, which may be empty.
			string str = "";
			try
			{
				FilterIO fio = new FilterIO();
				str = fio.SaveInt1( points.Length )+fio.SEPERATOR;
				for ( int i=0; i<points.Length; i++ )
				{
					str += fio.SavePointF( points[i] )+fio.SEPERATOR;
				}
				for ( int i=0; i<points.Length; i++ )
				{
					str += fio.SaveInt1( types[i] ) + ((i==points.Length-1)?"":fio.SEPERATOR);
				}
			}
			catch
			{
			}
			return str;
		}
		/// <summary>
		/// One method both writes and reads. With save true it creates an element called name and
		/// stores the flags and the Save text under it. With save false it reads them back from
		/// xmlNode through the same ref fields.
		/// </summary>
		public XmlElement PolygonIO( bool save, XmlDocument xmlDoc, XmlNode xmlNode, string name )
		{
			XmlElement element = null;
			try
			{
				if ( save )
				{
					element = xmlDoc.CreateElement( "", name, "" );
				}
				else
				{
					element = (XmlElement)xmlNode;
				}

				XML.SetBool( save, xmlDoc, element, "Curve", ref curve, false );
				XML.SetBool( save, xmlDoc, element, "Closed", ref closed, false );
				XML.SetBool( save, xmlDoc, element, "Bezier", ref bezier, false );

				try
				{
					string str = "";
					if ( save )
					{
						str = Save();
						XML.SetString( save, xmlDoc, element, "Points", ref str, "" );
					}
					else
					{
						XML.SetString( save, xmlDoc, element, "Points", ref str, "" );
						// An empty Points value keeps the current arrays. The parsing repeats Open
						// but neither recomputes bounds nor resets the selection, and errors are
						// swallowed, so the caller has to refresh those afterwards.
						if ( str.Length != 0 )
						{
							string[] parts = FilterIO.Split( str );
							int pos = 0;
							int length = int.Parse( parts[pos] );
							pos++;
							points = new PointF[length];
							for ( int i=0; i<length; i++ )
							{
								points[i] = FilterIO.StringToPointF( parts[pos] );
								pos++;
							}
							types = new int[length];
							for ( int i=0; i<length; i++ )
							{
								types[i] = int.Parse( parts[pos] );
								pos++;
							}
						}
					}
				}
				catch
				{
				}
			}
			catch
			{
			}
			return element;
		}

		private void Init( PointF[] p, int[] t, RectangleF rect, float a, bool c, bool cl, bool b )
		{
			// Copies every point and the first p.Length types, so t must be at least as long as p.
			points = new PointF[p.Length];
			types = new int[p.Length];
			for ( int i=0; i<points.Length; i++ )
			{
				points[i] = new PointF( p[i].X, p[i].Y );
				types[i] = t[i];
			}

			bounds = new RectangleF( rect.X, rect.Y, rect.Width, rect.Height );
			angle = a;
			curve = c;
			closed = cl;
			bezier = b;
			Index = 0;
		}

		//-----------------------------------------------------------------------------------
		// Angle
		//-----------------------------------------------------------------------------------
		public float Angle
		{
			set
			{
				angle = value;
			}
			get
			{
				return angle;
			}
		}

		//-----------------------------------------------------------------------------------
		// Bezier
		//-----------------------------------------------------------------------------------
		public bool Bezier
		{
			set
			{
				bezier = value;
			}
			get
			{
				return bezier;
			}
		}

		//-----------------------------------------------------------------------------------
		// Curve
		//-----------------------------------------------------------------------------------
		public bool Curve
		{
			set
			{
				curve = value;
			}
			get
			{
				return curve;
			}
		}

		//-----------------------------------------------------------------------------------
		// Closed
		//-----------------------------------------------------------------------------------
		public bool Closed
		{
			set
			{
				closed = value;
			}
			get
			{
				return closed;
			}
		}

		//-----------------------------------------------------------------------------------
		// Index
		//-----------------------------------------------------------------------------------
		public int Index
		{
			set
			{
				// A value past the end clears the selection but leaves bezierindex unchanged.
				if ( points == null || value >= points.Length )
				{
					index = -1;
					return;
				}

				index = value;
				// For a handle, the owning anchor is found from its neighbours. Example with types
				// [1,0,0,1]: index 1 follows anchor 0 and gets bezierindex 0; index 2 precedes
				// anchor 3 and gets 3.
				if ( types[index] == 0 )
				{
					if ( index == points.Length-1 )
					{
						// A handle in the last slot belongs to the closing segment and is attached
						// to anchor 0.
						bezierindex = 0;
						return;
					}
					else
					{
						if ( IsPoint( index-1 ) )
						{
							bezierindex = index-1;
							return;
						}
						else if ( IsPoint( index+1 ) )
						{
							bezierindex = index+1;
							return;
						}
					}
				}
				else
				{
					bezierindex = index;
					return;
				}
			}
			get
			{
				return index;
			}
		}

		//-----------------------------------------------------------------------------------
		// BezierIndex
		//-----------------------------------------------------------------------------------
		public int BezierIndex
		{
			get
			{
				return bezierindex;
			}
		}

		//-----------------------------------------------------------------------------------
		// InsertPoint
		//-----------------------------------------------------------------------------------
		public void InsertPoint()
		{
			try
			{
				// In Bezier mode the new anchor goes in front of the owning anchor, never between
				// two handles.
				if ( bezier )
				{
					Index = bezierindex;
				}

				if ( points != null && index != -1 && index < points.Length )
				{
					PointF[] p = new PointF[points.Length+1];
					int[] t = new int[p.Length];
					
					int a = 0;
					bool before = false;
					float dx = 0, dy = 0;
					for ( int i=0; i<points.Length; i++ )
					{
						if ( i == index )
						{
							// The previous anchor is looked for one, two or three slots back,
							// wrapping to the end for index 0. The new point sits halfway between
							// that anchor and the selected one.
							int minus = i-1;
							if ( i == 0 )
							{
								minus = points.Length-1;
							}

							if ( IsPoint( minus ) )
							{
								p[a] = new PointF( (points[i].X+points[minus].X)/2, (points[i].Y+points[minus].Y)/2 );
							}
							else if ( IsPoint( minus-1 ) )
							{
								p[a] = new PointF( (points[i].X+points[minus-1].X)/2, (points[i].Y+points[minus-1].Y)/2 );
							}
							else if ( minus-2 >= 0 )
							{
								// With two handles in between, the second handle, which now sits
								// ahead of the new anchor, moves by half the segment vector so it
								// keeps its offset from the moved segment end. Example: anchors
								// (0,0) and (10,0) give a new anchor at (5,0) and dx = -5.
								p[a] = new PointF( (points[i].X+points[minus-2].X)/2, (points[i].Y+points[minus-2].Y)/2 );
								dx = (points[minus-2].X-points[i].X)/2;
								dy = (points[minus-2].Y-points[i].Y)/2;
								if ( a == 0 )
								{
									// For index 0 the handle to move is the last array entry,
									// which is not written until the loop ends, so the shift is
									// applied after the loop.
									before = true;
								}
								else
								{
									p[a-1].X += dx;
									p[a-1].Y += dy;
								}
							}
							
							t[a] = 1;
							a++;
						}

						p[a] = new PointF( points[i].X, points[i].Y );
						t[a] = types[i];
						a++;
					}

					if ( before )
					{
						p[a-1].X += dx;
						p[a-1].Y += dy;
					}

					// index keeps its value, which now addresses the inserted anchor, so the new
					// point becomes the selection.
					points = p;
					types = t;
					if ( Index == points.Length )
						Index = Index - 1;

					CheckNodeTypes();
					UpdateBounds();
				}
			}
			catch 
			{
			}
		}

		//-----------------------------------------------------------------------------------
		// RemovePoint
		//-----------------------------------------------------------------------------------
		public void RemovePoint()
		{
			if ( points == null || index == -1 || index >= points.Length )
				return;
			
			try
			{
				if ( bezier )
				{
					// At least three anchors must exist before removal, so the outline never drops
					// below two anchors. Without Bezier the same limit applies to the raw points.
					int anchors = 0;
					for ( int i=0; i<points.Length; i++ )
					{
						if ( IsPoint( i ) )
							anchors++;
					}

					if ( anchors < 3 )
						return;

					Index = bezierindex;
				}
				else
				{
					if ( points.Length < 3 )
						return;
				}

				int a = 0;
				int length = points.Length;
				PointF[] p = new PointF[length-1];
				int[] t = new int[p.Length];
				
				for ( int i=0; i<points.Length; i++ )
				{
					if ( bezier )
					{
						if ( IsPoint( i ) )
						{
							if ( i != index )
							{
								p[a] = new PointF(points[i].X, points[i].Y);
								t[a] = types[i];
								a++;
							}
						}
						else
						{
							// A handle is kept unless it lies in a segment touching the removed
							// anchor: the one or two slots on either side, or the two end slots
							// when anchor 0 is removed. The neighbouring anchors are then joined
							// by a straight segment.
							if ( ( (i != length-1) || !(index == 0) ) &&
								 ( (i != length-2) || !(types[length-1] == 0) || !(index == 0) ) &&
								 ( (i+2 >= length) || !(types[i+1] == 0) || !(IsPoint(i+2)) || !(i+2 == index) ) &&
								 ( (i+1 >= length) || !(IsPoint(i+1)) || !(i+1 == index) ) &&
								 ( (i-1 < 0) || !(IsPoint(i-1)) || !(i-1 == index) ) &&
								 ( (i-2 < 0) || !(types[i-1] == 0) || !(IsPoint(i-2)) || !(i-2 == index) ) )
							{
								p[a] = new PointF(points[i].X, points[i].Y);
								t[a] = types[i];
								a++;
							}
						}
					}
					else
					{
						if ( i != index )
						{
							p[a] = new PointF(points[i].X, points[i].Y);
							t[a] = types[i];
							a++;
						}
					}
				}

				if ( bezier )
				{
					// p was sized for one fewer point, but a Bezier removal also drops handles, so
					// only the first a entries are filled and copied.
					points = new PointF[a];
					types = new int[a];
					for ( int i=0; i<a; i++ )
					{
						points[i] = new PointF(p[i].X, p[i].Y);
						types[i] = t[i];
					}
					if ( index == points.Length )
						index--;

					// After removal the index may land on a handle, so it walks back to the
					// nearest anchor at or before it, stopping at 0.
					while ( types[index] == 0 && index > 0 )
					{
						index--;
					}

					Index = Math.Max(0, index);
				}
				else
				{
					points = p;
					types = t;
					// Removing the last point moves the selection to the new last point; otherwise
					// the same index now names the point that followed.
					if ( index == points.Length )
						Index = index-1;
				}

				CheckNodeTypes();
				UpdateBounds();
			}
			catch
			{
			}
		}

		//-----------------------------------------------------------------------------------
		// SetCurve
		//-----------------------------------------------------------------------------------
		public void SetCurve( bool before )
		{
			if ( bezier == false )
				return;

			try
			{
				// Adds two handles to the segment before or after the owning anchor, and returns
				// unchanged if that segment already has handles.
				Index = bezierindex;

				if ( before )
				{
					if ( index == 0 && types[points.Length-1] == 0 )
						return;
					if ( index > 0 && types[index-1] == 0 )
						return;
				}
				else
				{
					if ( index == points.Length-1 && types[index] == 0 )
						return;
					if ( index < points.Length-1 && types[index+1] == 0 )
						return;
				}

				int a = 0;
				int length = points.Length;
				PointF[] p = new PointF[length+2];
				int[] t = new int[p.Length];

				for ( int i=0; i<length; i++ )
				{
					if ( IsPoint( i ) )
					{
						if ( i == index )
						{
							if ( before )
							{
								if ( i == 0 )
								{
									// The handles go one third and two thirds along the straight
									// segment, so the outline looks unchanged until a handle is
									// dragged; the closing segment's pair is appended at the array
									// end. Example: anchors (0,0) and (30,0) give handles (10,0)
									// and (20,0).
									float dx = (points[length-1].X-points[0].X)/3;
									float dy = (points[length-1].Y-points[0].Y)/3;
									p[p.Length-1] = new PointF(points[0].X+dx, points[0].Y+dy);
									t[p.Length-1] = 0;
									p[p.Length-2] = new PointF(points[length-1].X-dx, points[length-1].Y-dy);
									t[p.Length-2] = 0;
								}
								else
								{
									float dx = (points[i].X-points[i-1].X)/3;
									float dy = (points[i].Y-points[i-1].Y)/3;
									p[a] = new PointF(points[i-1].X+dx, points[i-1].Y+dy);
									t[a] = 0;
									a++;
									p[a] = new PointF(points[i].X-dx, points[i].Y-dy);
									t[a] = 0;
									a++;
								}
							}
						}
						p[a] = new PointF(points[i].X, points[i].Y);
						t[a] = types[i];
						a++;
						if ( i == index )
						{
							if ( before == false )
							{
								if ( i == length-1 )
								{
									float dx = (points[length-1].X-points[0].X)/3;
									float dy = (points[length-1].Y-points[0].Y)/3;
									p[p.Length-1] = new PointF(points[0].X+dx, points[0].Y+dy);
									t[p.Length-1] = 0;
									p[p.Length-2] = new PointF(points[length-1].X-dx, points[length-1].Y-dy);
									t[p.Length-2] = 0;
								}
								else
								{
									float dx = (points[i+1].X-points[i].X)/3;
									float dy = (points[i+1].Y-points[i].Y)/3;
									p[a] = new PointF(points[i].X+dx, points[i].Y+dy);
									t[a] = 0;
									a++;
									p[a] = new PointF(points[i+1].X-dx, points[i+1].Y-dy);
									t[a] = 0;
									a++;
								}
							}
						}
					}
					else
					{
						p[a] = new PointF(points[i].X, points[i].Y);
						t[a] = types[i];
						a++;
					}
				}

				points = new PointF[p.Length];
				types = new int[p.Length];
				for ( int i=0; i<p.Length; i++ )
				{
					points[i] = new PointF(p[i].X, p[i].Y);
					types[i] = t[i];
				}

				// Handles added in front of a non-zero anchor move it two slots on. For anchor 0
				// they were appended at the end, so its index stays the same.
				if ( before && index != 0 )
					Index = index + 2;

				CheckNodeTypes();
				UpdateBounds();
			}
			catch
			{
			}
		}

		//-----------------------------------------------------------------------------------
		// SetLine
		//-----------------------------------------------------------------------------------
		public void SetLine( bool before )
		{
			if ( bezier == false )
				return;
			
			try
			{
				Index = bezierindex;
				// The anchor reverts to a plain node, since it is about to lose the handles on one
				// side.
				types[index] = 1;

				if ( before )
				{
					if ( index == 0 && IsPoint( points.Length-1 ) )
						return;

					if ( index > 0 && IsPoint( index-1 ) )
						return;

				}
				else
				{
					if ( index == points.Length-1 && IsPoint( index ) )
						return;

					if ( index+1 < points.Length && IsPoint( index+1 ) )
						return;
				}

				int a = 0;
				int length = points.Length;
				// The loop drops the two handles on the chosen side: for anchor 0 before, the two
				// end slots; otherwise the two slots next to the anchor.
				PointF[] p = new PointF[length-2];
				int[] t = new int[p.Length];
				for ( int i=0; i<points.Length; i++ )
				{
					if ( types[i] == 0 )
					{
						if ( before )
						{
							if ( ( (index != 0 || i != length-1) ) &&
								 ( (index != 0 || i != length-2) ) &&
								 ( (index != i+1 || i+1 >= length || !IsPoint(i+1) ) ) &&
								 ( (index != i+2 || i+2 >= length || !(types[i+1] == 0) || !(IsPoint(i+2)) ) ) )
							{
								p[a] = new PointF(points[i].X, points[i].Y);
								t[a] = types[i];
								a++;
							}
						}
						else
						{
							if ( ( (index != i-1 || i-1 < 0 || !IsPoint(i-1) ) ) &&
								 ( (index != i-2 || i-2 < 0 || !(types[i-1] == 0) || !(IsPoint(i-2)) ) ) )
							{
								p[a] = new PointF(points[i].X, points[i].Y);
								t[a] = types[i];
								a++;
							}
						}
					}
					else
					{
						p[a] = new PointF(points[i].X, points[i].Y);
						t[a] = types[i];
						a++;
					}
				}

				points = new PointF[a];
				types = new int[a];
				for ( int i=0; i<p.Length; i++ )
				{
					points[i] = p[i];
					types[i] = t[i];
				}

				// A type 2 or 3 anchor needs handles on both sides, so any that lost one becomes a
				// plain anchor.
				for ( int i=0; i<types.Length; i++ )
				{
					if ( types[i] == 2 || types[i] == 3 )
					{
						if ( i == 0 && types[types.Length-1] != 0 )
						{
							types[i] = 1;
						}
						else if ( i == types.Length-1 && types[0] != 0 )
						{
							types[i] = 1;
						}
						else if ( i > 0 && types[i-1] != 0 )
						{
							types[i] = 1;
						}
						else if ( i < types.Length-1 && types[i+1] != 0 )
						{
							types[i] = 1;
						}
					}
				}

				// The two handles before the selected anchor are gone, so its index moves down by
				// two; anchor 0 lost the wrap-around pair at the end and keeps its index.
				if ( before && index != 0 )
					Index = index - 2;

				CheckNodeTypes();
				UpdateBounds();
			}
			catch
			{
			}
		}

		//-----------------------------------------------------------------------------------
		// CheckNodeTypes
		//-----------------------------------------------------------------------------------
		public void CheckNodeTypes()
		{
			if ( bezier == false )
				return;

			try
			{
				int length = types.Length;
				// Demotes a type 2 or 3 anchor to 1 when either neighbour, wrapping at both ends,
				// is not a handle. Types 0 and 1 and any other values are left alone.
				for ( int i=0; i<length; i++ )
				{
					if ( types[i] != 0 && types[i] != 1 )
					{
						if ( types[i] == 2 || types[i] == 3 )
						{
							if ( i == 0 && types[length-1] != 0 )
							{
								types[i] = 1;
							}
							else if ( i > 0 && types[i-1] != 0 )
							{
								types[i] = 1;
							}
							if ( i == length-1 && types[0] != 0 )
							{
								types[i] = 1;
							}
							else if ( i < length-1 && types[i+1] != 0 )
							{
								types[i] = 1;
							}
						}
					}
				}
			}
			catch
			{
			}
		}

		//-----------------------------------------------------------------------------------
		// NodeType
		//-----------------------------------------------------------------------------------
		public void NodeType( int nodeType )
		{
			if ( bezier == false )
				return;
			
			try
			{
				// Works on the owning anchor. For types 2 and 3 it first gives both neighbouring
				// segments handles, then sets the preceding handle to its own position so SetPoint
				// realigns the handle on the other side.
				Index = bezierindex;
				if ( types[index] == nodeType )
					return;
				
				if ( nodeType == 2 || nodeType == 3 )
				{
					SetCurve(true);
					SetCurve(false);
					types[index] = nodeType;
					// The preceding handle wraps to the last slot for anchor 0. SetCurve(true) has
					// already moved index past any handles it inserted.
					int i = index == 0 ? points.Length-1 : index-1;
					SetPoint( i, points[i] );
				}
				else if ( nodeType == 1 )
				{
					// Type 1 leaves existing handles in place; any other value is ignored.
					types[index] = 1;
				}
			}
			catch
			{
			}
		}

		//-----------------------------------------------------------------------------------
		// IsPoint
		//-----------------------------------------------------------------------------------
		public bool IsPoint( int i )
		{
			// Any out-of-range index, including a negative one, returns false instead of throwing.
			// Callers rely on this when probing i-1 or i+2.
			if ( points == null || i < 0 || i >= points.Length || types[i] == 0 )
				return false;
			
			return true;
		}

		//-----------------------------------------------------------------------------------
		// SetPoint
		//-----------------------------------------------------------------------------------
		public void SetPoint( int ix, PointF p )
		{
			try
			{
				if ( points == null || ix >= points.Length )
					return;
				
				// Moving an anchor drags its adjacent handles by the same delta, including the
				// last slot for anchor 0, so the curves around it keep their shape.
				if ( bezier && IsPoint( ix ) )
				{
					int length = points.Length;

					float dx = p.X-points[ix].X;
					float dy = p.Y-points[ix].Y;

					if ( ix == 0 && types[length-1] == 0 )
					{
						points[length-1].X += dx;
						points[length-1].Y += dy;
					}
					if ( ix > 0 && types[ix-1] == 0 )
					{
						points[ix-1].X += dx;
						points[ix-1].Y += dy;
					}
					if ( ix+1 < points.Length && types[ix+1] == 0 )
					{
						points[ix+1].X += dx;
						points[ix+1].Y += dy;
					}
				}
				else if ( bezier && types[ix] == 0 )
				{
					// Moving a handle next to a type 2 or 3 anchor also moves that anchor's other
					// handle (pull1). pull2 is the anchor itself, and both wrap around the ends of
					// the array.
					int pull1 = -1, pull2 = -1;
					if ( ix == 0 && ( types[points.Length-1] == 2 || types[points.Length-1] == 3 ) )
					{
						pull1 = points.Length-2;
						pull2 = points.Length-1;
					}
					else if ( ix == points.Length-1 && ( types[0] == 2 || types[0] == 3 ) )
					{
						pull1 = 1;
						pull2 = 0;
					}
					else if ( ix > 0 && ( types[ix-1] == 2 || types[ix-1] == 3 ) )
					{
						pull1 = ix-2 < 0 ? points.Length - 1 : ix-2;
						pull2 = ix-1;
					}
					else if ( ix < points.Length-1 && ( types[ix+1] == 2 || types[ix+1] == 3 ) )
					{
						pull1 = ix+2 < points.Length ? ix+2 : 0;
						pull2 = ix+1;
					}

					if ( pull1 >= 0 && pull1 < points.Length && pull2 >= 0 && pull2 < points.Length )
					{
						if ( types[pull2] == 2 )
						{
							// Type 2 mirrors the dragged handle through the anchor. Example:
							// anchor (10,10) and a handle dragged to (13,14) put the other handle
							// at (7,6).
							points[pull1].X = 2 * points[pull2].X - p.X;
							points[pull1].Y = 2 * points[pull2].Y - p.Y;
						}
						else
						{
							// Type 3 keeps the other handle's length but points it the opposite
							// way. Example: anchor (0,0), a handle dragged to (3,4) and another
							// handle of length 10 give (-6,-8). The 0.01 floor avoids dividing by
							// zero when the handle sits on the anchor.
							float x = p.X - points[pull2].X;
							float y = p.Y - points[pull2].Y;
							float div = Math.Max(0.01f, x*x+y*y);
							float x2 = (points[pull1].X - points[pull2].X) * (points[pull1].X - points[pull2].X) + (points[pull1].Y - points[pull2].Y) * (points[pull1].Y - points[pull2].Y);
							points[pull1].X = points[pull2].X - (float)Math.Sqrt(x2 / div) * x;
							points[pull1].Y = points[pull2].Y - (float)Math.Sqrt(x2 / div) * y;
						}
					}
				}
				// The point is written after its neighbours, because the deltas above are measured
				// from its old position.
				points[ix].X = p.X;
				points[ix].Y = p.Y;

				CheckNodeTypes();
				UpdateBounds();
			}
			catch
			{
			}
		}

		//-----------------------------------------------------------------------------------
		// GetIndex
		//-----------------------------------------------------------------------------------
		public int GetIndex( PointF point )
		{
			return GetIndex( point.X, point.Y );
		}
		public int GetIndex( float px, float py )
		{
			if ( points == null || points.Length == 0 )
				return -1;

			// Hit radius in point units. A cheap test against the bounds grown by this margin
			// rejects far clicks first.
			int r = 5;
			if ( px < bounds.Left-r || px > bounds.Right+r
			  || py < bounds.Top-r || py > bounds.Bottom+r )
				return -1;

			// Each point is tested against an open square of half-width r, and the first match in
			// array order wins when points overlap.
			for ( int i=0; i<points.Length; i++ )
			{
				if ( px > points[i].X-r && px < points[i].X+r 
				  && py > points[i].Y-r && py < points[i].Y+r )
				{
					return i;
				}
			}

			return -1;
		}
		
		//-----------------------------------------------------------------------------------
		// MoveResize
		//-----------------------------------------------------------------------------------
		public void MoveResize( RectangleF rect )
		{
			MoveResize( rect, false );
		}
		public void MoveResize( RectangleF rect, bool force )
		{
			if ( rect.Width == 0 || rect.Height == 0 || points == null || points.Length == 0 )
				return;

			// Each axis is shifted by the change of origin, then scaled about the new origin by
			// the ratio of sizes, with bounds still holding the old box. Example: with bounds
			// (0,0,10,10) and rect (5,5,20,20), point (10,0) moves to (15,5), then x becomes
			// 5+10*20/10 = 25, giving (25,5).
			if ( rect.X != bounds.X || force )
			{
				for ( int i=0; i<points.Length; i++ )
				{
					points[i].X = points[i].X + rect.X - bounds.X;
				}
			}

			if ( rect.Y != bounds.Y || force )
			{
				for ( int i=0; i<points.Length; i++ )
				{
					points[i].Y = points[i].Y + rect.Y - bounds.Y;
				}
			}

			if ( rect.Width != bounds.Width || force )
			{
				for ( int i=0; i<points.Length; i++ )
				{
					points[i].X = rect.X + (points[i].X - rect.X) * rect.Width / bounds.Width;
				}
			}

			if ( rect.Height != bounds.Height || force )
			{
				for ( int i=0; i<points.Length; i++ )
				{
					points[i].Y = rect.Y + (points[i].Y - rect.Y) * rect.Height / bounds.Height;
				}
			}

			// With force, every step runs even when nothing changed, and the box is measured from
			// the points, so it can differ from rect. Otherwise rect becomes the new box.
			if ( force )
			{
				UpdateBounds();
			}
			else
			{
				bounds.X = rect.X;
				bounds.Y = rect.Y;
				bounds.Width = rect.Width;
				bounds.Height = rect.Height;
			}
		}

		public PointF[] ScalePoints( RectangleF rect )
		{
			if ( rect.Width == 0 || rect.Height == 0 || points == null || points.Length == 0 )
				return null;

			// Applies the same mapping as MoveResize without force to a copy, leaving points and
			// bounds untouched. Returns null for a zero-sized target or when there are no points.
			PointF[] p = new PointF[points.Length];
			for ( int i=0; i<points.Length; i++ )
			{
				p[i] = new PointF( points[i].X, points[i].Y );
			}

			if ( rect.X != bounds.X )
			{
				for ( int i=0; i<p.Length; i++ )
				{
					p[i].X = p[i].X + rect.X - bounds.X;
				}
			}

			if ( rect.Y != bounds.Y )
			{
				for ( int i=0; i<p.Length; i++ )
				{
					p[i].Y = p[i].Y + rect.Y - bounds.Y;
				}
			}

			if ( rect.Width != bounds.Width )
			{
				for ( int i=0; i<p.Length; i++ )
				{
					p[i].X = rect.X + (p[i].X - rect.X) * rect.Width / bounds.Width;
				}
			}

			if ( rect.Height != bounds.Height )
			{
				for ( int i=0; i<p.Length; i++ )
				{
					p[i].Y = rect.Y + (p[i].Y - rect.Y) * rect.Height / bounds.Height;
				}
			}

			return p;
		}

		public void FlipHorizontal()
		{
			if ( points == null || points.Length == 0 )
				return;

			// Mirrors about the centre of the box, so a box from 0 to 10 turns x = 2 into 8. The
			// box is not recomputed.
			for ( int i=0; i<points.Length; i++ )
				points[i].X = bounds.Left+bounds.Right-points[i].X;
		}
		public void FlipVertical()
		{
			if ( points == null || points.Length == 0 )
				return;

			for ( int i=0; i<points.Length; i++ )
				points[i].Y = bounds.Top+bounds.Bottom-points[i].Y;
		}

		public void Rotate( float a )
		{
			if ( points == null || points.Length == 0 || angle == a )
				return;

			// The angle is absolute: going from 30 to 45 passes a difference of 15 together with
			// the cached box, which is not recomputed here.
			ShapeProvider.RotatePoints( bounds, ref points, a-angle );

			angle = a;
		}

		//-----------------------------------------------------------------------------------
		// UpdateBounds
		//-----------------------------------------------------------------------------------
		public void UpdateBounds()
		{
			try
			{
				// With fewer than two points the old box is kept.
				if ( points != null && points.Length > 1 )
				{
					if ( points.Length == 2 )
					{
						float x = Math.Min(points[0].X, points[1].X);
						float y = Math.Min(points[0].Y, points[1].Y);
						float w = Math.Max(points[0].X, points[1].X) - x;
						float h = Math.Max(points[0].Y, points[1].Y) - y;
						bounds = new RectangleF( x, y, w, h );
					}
					else
					{
						// The box of the polygon path covers every point, handles included.
						GraphicsPath path = new GraphicsPath();
						path.AddPolygon( points );
						bounds = path.GetBounds();
						path.Dispose();
						path = null;
					}

					// A minimum size of 1 keeps MoveResize and ScalePoints from dividing by zero
					// for flat outlines.
					bounds.Width = Math.Max(1, bounds.Width);
					bounds.Height = Math.Max(1, bounds.Height);

					if ( curve )
					{
						// Pads an eighth on each side, a quarter in all. Example: box (0,0,80,40)
						// becomes (-10,-5,100,50).
						bounds.X -= bounds.Width/8;
						bounds.Y -= bounds.Height/8;
						bounds.Width = bounds.Width * 10 / 8;
						bounds.Height = bounds.Height * 10 / 8;
					}
				}
			}
			catch
			{
			}
		}

		//-----------------------------------------------------------------------------------
		// GetBounds
		//-----------------------------------------------------------------------------------
		public RectangleF GetBounds()
		{
			return new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height);
		}
	}
}
