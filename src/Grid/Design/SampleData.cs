/*
 * Read-only sample records: SampleData holds a country, state, population, area and its cities,
 * and each SampleDetailedData city carries a name, a population and a capital flag. The SampleData
 * constructor derives the Capital name from those flags. TabEventArgs carries a tab index and the
 * mouse button in an event.
 */
using System;
using System.Windows.Forms;


namespace Xceed.Grid.Design
{
	internal class SampleData
	{
		private int		m_population;
		private int		m_area;
		private string	m_country = string.Empty;
		private string	m_state = string.Empty;
		private string	m_capital = string.Empty;
		/// <summary>
		/// The constructor replaces this empty array with the caller's array, keeping the same
		/// reference, so a null cities argument makes the foreach below throw.
		/// </summary>
		private SampleDetailedData[] m_cities = new SampleDetailedData[0];

		public SampleData( string country, string state, int population, int area, SampleDetailedData[] cities )
		{
			m_country = country;
			m_state = state;
			m_population = population;
			m_area = area;
			m_cities = cities;

			// The first city flagged as capital wins and the scan stops there. For example, with
			// cities A (false), B (true) and C (true), Capital is "B". With no flagged city,
			// Capital stays an empty string.
			foreach( SampleDetailedData data in m_cities )
			{
				if( data.Capital ) 
				{
					m_capital = data.City;
					break;
				}
			}
		}
		public string	Country
		{
			get
			{
				return m_country;
			}
		}

		public string	State
		{
			get
			{
				return m_state;
			}
		}

		public int		Population
		{
			get
			{
				return m_population;
			}
		}

		public int		Area
		{
			get
			{
				return m_area;
			}
		}

		public string	Capital
		{
			get
			{
				return m_capital;
			}
		}

		public SampleDetailedData[]	Cities
		{
			get
			{
				return m_cities;
			}
		}
	}

	internal class SampleDetailedData
	{
		private int		m_population;
		private string	m_city = string.Empty;
		private bool	m_stateCapital;

		public SampleDetailedData( string city, int population, bool stateCapital )
		{
			m_city = city;
			m_population = population;
			m_stateCapital = stateCapital;
		}

		public string City
		{
			get 
			{
				return m_city;
			}
		}

		public int Population
		{
			get 
			{
				return m_population;
			}
		}

		public bool Capital
		{
			get 
			{
				return m_stateCapital;
			}
		}

	}

	internal class TabEventArgs: EventArgs
	{
		private int m_tabIndex;
		private MouseButtons m_mouseButton;

		public TabEventArgs( int tabIndex, MouseButtons mouseButton )
		{
			m_tabIndex = tabIndex;
			m_mouseButton = mouseButton;
		}

		public int TabIndex
		{
			get
			{
				return m_tabIndex;
			}
		}

		public MouseButtons MouseButton
		{
			get
			{
				return m_mouseButton;
			}
		}
	}
}
