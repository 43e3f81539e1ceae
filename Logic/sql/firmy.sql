-- Schema of the database that ServiceLogic reads and writes.
CREATE DATABASE IF NOT EXISTS firmy CHARACTER SET utf8mb4;
USE firmy;

CREATE TABLE IF NOT EXISTS krs_podmioty (
    kp_nip TEXT,
    kp_miejscowosc TEXT,
    kp_regon TEXT,
    kp_forma_prawna_typ_id TEXT,
    kp_siedziba TEXT,
    kp_kapital_zakladowy TEXT,
    kp_nazwa TEXT,
    kp_www TEXT,
    kp_forma_prawna_str TEXT,
    kp_firma TEXT,
    kp_nazwa_skrocona TEXT,
    kp_krs TEXT,
    kp_adres_email TEXT,
    kp_forma_prawna_id TEXT,
    kp_data_rejestracji TEXT,
    kp_adres TEXT
);

CREATE TABLE IF NOT EXISTS krs_dzialalnosci (
    kd_str TEXT,
    kd_pkd TEXT,
    kd_przewazajaca TEXT,
    kd_kp_nip TEXT
);

CREATE TABLE IF NOT EXISTS krs_social (
    ks_kp_nip TEXT,
    ks_www_facebook TEXT,
    ks_www_twitter TEXT,
    ks_google_www TEXT,
    ks_google_reviews TEXT,
    ks_google_rating TEXT,
    ks_google_facebook TEXT,
    ks_google_twitter TEXT,
    ks_twitter_www TEXT,
    reactions TEXT,
    comments TEXT,
    shares TEXT,
    likes TEXT,
    loves TEXT,
    wows TEXT,
    hahas TEXT,
    sads TEXT,
    angrys TEXT,
    comments_rate TEXT
);
