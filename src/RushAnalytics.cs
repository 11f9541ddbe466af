/*
 * Reports game, store and experiment data to Unity Analytics through a single lazily created
 * instance. Each public Track method has a private Build helper fill a fresh dictionary of event
 * fields, then sends it with Analytics.CustomEvent. Purchases are the exception and go to
 * Analytics.Transaction. Every custom event also gets one field per experiment from Experiments,
 * so that list should be set before tracking if events are to carry experiment data.
 */
using System.Collections.Generic;
using Welnora.Core.Utils;
using Welnora.Rush.Skin;
using JalteVex.Domain;
using Soomla.Store;
using UnityEngine.Analytics;

public class RushAnalytics
{
	/// <summary>
	/// Event names passed to Analytics.CustomEvent; the constant for video ads sends "VideoAd".
	/// </summary>
	private const string CustomEventLanguageChange = "LanguageChange";
	private const string CustomEventRateUsShow = "RateUsShow";
	private const string CustomEventRateUs = "RateUs";
	private const string CustomEventShare = "Share";
	private const string CustomEventWatchVideo = "VideoAd";
	private const string CustomEventGameComplete = "GameComplete";
	private const string CustomEventSkinPairUnlock = "SkinPairUnlock";

	private static RushAnalytics instance;

	/// <summary>
	/// Only AddExperimentsInfo reads this list.
	/// </summary>
	public List<SLTExperiment> Experiments { private get; set; }

	public static RushAnalytics Instance
	{
		// The instance is created on first access and reused after that.
		get { return instance ?? (instance = new RushAnalytics()); }
	}

	public void TrackLanguageChange( string languageCode )
	{
		Analytics.CustomEvent( CustomEventLanguageChange, BuildLanguageChangeData( languageCode ) );
	}

	private Dictionary<string, object> BuildLanguageChangeData( string languageCode )
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add( "Language", languageCode );
		AddExperimentsInfo( data );
		return data;
	}

	public void TrackRateUsShow()
	{
		Analytics.CustomEvent( CustomEventRateUsShow, BuildRateUsShowData() );
	}

	private Dictionary<string, object> BuildRateUsShowData()
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		AddExperimentsInfo( data );
		return data;
	}

	public void TrackRateUs( bool yes )
	{
		Analytics.CustomEvent( CustomEventRateUs, BuildRateUsData( yes ) );
	}

	private Dictionary<string, object> BuildRateUsData( bool yes )
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add( "Yes", yes );
		AddExperimentsInfo( data );
		return data;
	}

	public void TrackTransaction( PurchasableVirtualItem item )
	{
		// Only market purchases are handled here; for any other purchase type this cast throws
		// InvalidCastException.
		MarketItem marketItem = ( (PurchaseWithMarket) item.PurchaseType ).MarketItem;
		Analytics.Transaction( marketItem.ProductId, (decimal) marketItem.Price, marketItem.MarketCurrencyCode );
	}

	public void TrackSkinPairUnlock( SkinPair skinPair )
	{
		Analytics.CustomEvent( CustomEventSkinPairUnlock, BuildSkinPairData( skinPair ) );
	}

	private Dictionary<string, object> BuildSkinPairData( SkinPair skinPair )
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		// The id is sent in its string form, and the price is sent as stored.
		data.Add( "SkinPair", skinPair.Id.ToString() );
		data.Add( "Price", skinPair.price );
		AddExperimentsInfo( data );
		return data;
	}

	public void TrackGameComplete( int score, bool isHighscore, int gems, SkinPair skinPair )
	{
		Analytics.CustomEvent( CustomEventGameComplete, BuildGameCompleteData( score, isHighscore, gems, skinPair ) );
	}

	private Dictionary<string, object> BuildGameCompleteData( int score, bool isHighscore, int gems, SkinPair skinPair )
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add( "Score", score );
		data.Add( "IsHighscore", isHighscore );
		data.Add( "Gems", gems );
		// skinPair must not be null, because its Id is read here.
		data.Add( "SkinPair", skinPair.Id.ToString() );
		AddExperimentsInfo( data );
		return data;
	}

	public void TrackVideoAd( int reward )
	{
		Analytics.CustomEvent( CustomEventWatchVideo, BuildVideoAdData( reward ) );
	}

	private Dictionary<string, object> BuildVideoAdData( int reward )
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add( "Reward", reward );
		AddExperimentsInfo( data );
		return data;
	}

	public void TrackShare( SkinPair skinPair, bool isHighscore )
	{
		Analytics.CustomEvent( CustomEventShare, BuildShareData( skinPair, isHighscore ) );
	}

	private Dictionary<string, object> BuildShareData( SkinPair skinPair, bool isHighscore )
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add( "IsHighscore", isHighscore );
		data.Add( "SkinPair", skinPair.Id.ToString() );
		AddExperimentsInfo( data );
		return data;
	}

	/// <summary>
	/// Adds each experiment's Partition under the key "Experiment_" plus its Token. For example,
	/// token "A" gives the key "Experiment_A".
	/// </summary>
	private void AddExperimentsInfo( Dictionary<string, object> data )
	{
		// No fields are added when IsNullOrEmpty is true. Two experiments with the same token make
		// Dictionary.Add throw ArgumentException, and so would a token that clashes with an
		// existing key.
		if( !Experiments.IsNullOrEmpty() )
			Experiments.ForEach( ex => data.Add( "Experiment_" + ex.Token, ex.Partition ) );
	}
}
