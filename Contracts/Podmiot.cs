/*
 * Defines plain data-contract types for DataContractSerializer that carry one Podmiot record with
 * its nested Siedziba and Adres and its lists of Wspolnik, Reprezentant, Dzialalnosc and Socjal
 * entries. The types hold no logic. Every member is a public field, and all leaf values, including
 * dates, amounts and counts, are strings that callers must parse. No member sets Name or Order, so
 * each field's own name is its serialized name and members are written in alphabetical order.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Contracts
{
    [DataContract]
    public class Podmiot
    {
        /// <summary>
        /// Kept as text, so no date format is enforced here; an absent value deserializes as null.
        /// </summary>
        [DataMember] public string DataRejestracji;
        [DataMember] public string OznaczenieFormyPrawnej;
        [DataMember] public string Regon;
        [DataMember] public string Nip;
        [DataMember] public string KRS;
        [DataMember] public string Nazwa;
        [DataMember] public string NazwaSkrocona;
        [DataMember] public Siedziba Siedziba;
        [DataMember] public Adres Adres;
        [DataMember] public string Email;
        [DataMember] public string StronaInternetowa;
        /// <summary>
        /// The four list fields have no initializer and stay null when the data omits them, so
        /// check for null before iterating.
        /// </summary>
        [DataMember] public List<Wspolnik> Wspolnicy;
        /// <summary>
        /// Since the field name is also the wire name, renaming this field changes the contract
        /// unless a DataMember Name keeps the old one.
        /// </summary>
        [DataMember] public string wysokoscKapitaluZakladowego;
        [DataMember] public string NazwaOrganuReprezentanta;
        [DataMember] public string SposobReprezentancji;
        [DataMember] public List<Reprezentant> Reprezentanci;
        [DataMember] public List<Dzialalnosc> Dzialalnosci;
        [DataMember] public List<Socjal> Socjal;
    }

    [DataContract]
    public class Siedziba
    {
        [DataMember] public string kraj;
        [DataMember] public string wojewodztwo;
        [DataMember] public string powiat;
        [DataMember] public string gmina;
        [DataMember] public string miejscowosc;
    }

    [DataContract]
    public class Adres
    {
        [DataMember] public string ulica;
        [DataMember] public string numerDomu;
        [DataMember] public string numerMieszkania;
        /// <summary>
        /// Siedziba also has miejscowosc and kraj; nothing here keeps the two in step.
        /// </summary>
        [DataMember] public string miejscowosc;
        [DataMember] public string kod;
        [DataMember] public string poczta;
        [DataMember] public string kraj;
    }
    [DataContract]
    public class Wspolnik
    {
        [DataMember] public string Nazwa;
        [DataMember] public string Imiona;
        [DataMember] public string PESEL;
        [DataMember] public string REGON;
        [DataMember] public string KRS;
        [DataMember] public string udzialyTekst;
        [DataMember] public string udzialyWartoscCalosc;
        [DataMember] public string udzialyLiczba;
        [DataMember] public string udzialyWartoscJednostkowa;
    }
    /// <summary>
    /// Shares its first five fields with Wspolnik but has Funkcja instead of the udzialy fields;
    /// the types are separate, so changing one does not change the other.
    /// </summary>
    [DataContract]
    public class Reprezentant
    {
        [DataMember] public string Nazwa;
        [DataMember] public string Imiona;
        [DataMember] public string PESEL;
        [DataMember] public string REGON;
        [DataMember] public string KRS;
        [DataMember] public string Funkcja;
    }
    [DataContract]
    public class Dzialalnosc
    {
        [DataMember] public string Grupa;
        [DataMember] public string Klasa;
        [DataMember] public string CalyString;
    }
    [DataContract]
    public class Socjal
    {
        [DataMember] public string ks_kp_nip;
        [DataMember] public string ks_www_facebook;
        [DataMember] public string ks_www_twitter;
        [DataMember] public string ks_google_www;
        [DataMember] public string ks_google_reviews;
        [DataMember] public string ks_google_rating;
        [DataMember] public string ks_google_facebook;
        [DataMember] public string ks_google_twitter;
        [DataMember] public string ks_facebook_www;
        [DataMember] public string ks_twitter_www;

        /// <summary>
        /// The fields from here on lack the ks_ prefix of those above, but both groups are plain
        /// strings in the same contract.
        /// </summary>
        [DataMember] public string reactions;
        [DataMember] public string comments;
        [DataMember] public string shares;
        [DataMember] public string likes;
        [DataMember] public string loves;
        [DataMember] public string wows;
        [DataMember] public string hahas;
        [DataMember] public string sads;
        [DataMember] public string angrys;
        [DataMember] public string comments_rate;
    }
}
