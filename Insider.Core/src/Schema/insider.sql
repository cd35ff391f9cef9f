-- Insider's database (MariaDB): every table the mappings name, plus users and base_parameters.
CREATE TABLE users (
	id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
	name VARCHAR(100) NULL,
	login VARCHAR(45) NOT NULL,
	email VARCHAR(100) NULL,
	admin TINYINT(1) NOT NULL DEFAULT 0,
	deactivated TINYINT(1) NOT NULL DEFAULT 0,
	UNIQUE KEY users_login (login)
);

CREATE TABLE base_parameters (
	name VARCHAR(80) NOT NULL PRIMARY KEY,
	str_value TEXT NULL
);

CREATE TABLE clients (
	id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
	name VARCHAR(150) NULL,
	city VARCHAR(45) NULL,
	email VARCHAR(45) NULL,
	email_notification VARCHAR(45) NULL,
	comment TEXT NULL
);

CREATE TABLE serial_numbers (
	id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
	number VARCHAR(100) NULL,
	client_id INT NULL,
	instance TINYINT UNSIGNED NOT NULL DEFAULT 0,
	active_until DATETIME NULL,
	serial_expiry_date DATETIME NULL,
	recall TINYINT(1) NOT NULL DEFAULT 0,
	notify_by_days INT NULL,
	comment TEXT NULL,
	FOREIGN KEY (client_id) REFERENCES clients (id)
);

CREATE TABLE products (
	id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
	name VARCHAR(80) NULL,
	internal_name VARCHAR(80) NULL,
	telegram_for_notify VARCHAR(255) NULL,
	not_support_version_regexp VARCHAR(255) NULL
);

CREATE TABLE product_editions (
	id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
	name VARCHAR(80) NULL,
	code_number TINYINT UNSIGNED NOT NULL DEFAULT 0,
	product_id INT NOT NULL,
	FOREIGN KEY (product_id) REFERENCES products (id)
);

CREATE TABLE product_versions (
	id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
	product_id INT NULL,
	channel VARCHAR(20) NOT NULL,
	modification VARCHAR(25) NULL,
	version_major INT UNSIGNED NOT NULL DEFAULT 0,
	version_minor INT UNSIGNED NOT NULL DEFAULT 0,
	version_build INT UNSIGNED NOT NULL DEFAULT 0,
	version_revision INT UNSIGNED NOT NULL DEFAULT 0,
	date DATETIME NOT NULL,
	`disable` TINYINT(1) NOT NULL DEFAULT 0,
	link_install VARCHAR(255) NULL,
	link_news VARCHAR(255) NULL,
	changes TEXT NULL,
	db_update VARCHAR(20) NOT NULL,
	comment TEXT NULL,
	FOREIGN KEY (product_id) REFERENCES products (id)
);

CREATE TABLE update_statistics (
	id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
	date DATETIME NOT NULL,
	product_id INT NULL,
	edition VARCHAR(25) NULL,
	serial_number VARCHAR(100) NULL,
	client_version VARCHAR(45) NULL,
	client_ip VARCHAR(45) NULL,
	new_version VARCHAR(45) NULL,
	FOREIGN KEY (product_id) REFERENCES products (id)
);

CREATE TABLE accounts (
	id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
	login VARCHAR(45) NULL,
	customer VARCHAR(150) NULL,
	email VARCHAR(100) NULL,
	paid_until DATETIME NULL,
	notify_by_days INT NULL,
	bases_limit INT NOT NULL DEFAULT 0,
	users_limit INT NOT NULL DEFAULT 0,
	space_limit INT NOT NULL DEFAULT 0,
	deactivated TINYINT(1) NOT NULL DEFAULT 0,
	client_id INT NULL,
	FOREIGN KEY (client_id) REFERENCES clients (id)
);

CREATE TABLE servers (
	id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
	server_address VARCHAR(100) NULL,
	service_user VARCHAR(45) NULL,
	service_password VARCHAR(100) NULL,
	comment TEXT NULL
);

CREATE TABLE bases (
	id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
	base_title VARCHAR(150) NULL,
	base_name VARCHAR(100) NULL,
	real_name VARCHAR(64) NULL,
	base_guid CHAR(36) NULL,
	wear_lk TINYINT(1) NOT NULL DEFAULT 0,
	number_of_lk_client INT NOT NULL DEFAULT 0,
	claims_lk TINYINT(1) NOT NULL DEFAULT 0,
	postomats TINYINT(1) NOT NULL DEFAULT 0,
	ratings TINYINT(1) NOT NULL DEFAULT 0,
	washing_lk TINYINT(1) NOT NULL DEFAULT 0,
	speccoin_lk TINYINT(1) NOT NULL DEFAULT 0,
	appointment_lk TINYINT(1) NOT NULL DEFAULT 0,
	size_editing_lk TINYINT(1) NOT NULL DEFAULT 0,
	stock_availability_enable TINYINT(1) NOT NULL DEFAULT 0,
	stock_availability_warehouse_id INT NULL,
	postomat_email_notification TINYINT(1) NOT NULL DEFAULT 0,
	personal_data_enable TINYINT(1) NOT NULL DEFAULT 0,
	catalog TINYINT(1) NOT NULL DEFAULT 0,
	choice_nomenclature_lk TINYINT(1) NOT NULL DEFAULT 0,
	head_features_lk TINYINT(1) NOT NULL DEFAULT 0,
	comments TEXT NULL,
	logo_id VARCHAR(64) NULL,
	account_id INT NULL,
	server_id INT NULL,
	product_id INT NULL,
	FOREIGN KEY (account_id) REFERENCES accounts (id),
	FOREIGN KEY (server_id) REFERENCES servers (id),
	FOREIGN KEY (product_id) REFERENCES products (id)
);

CREATE TABLE cloud_users (
	id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
	login VARCHAR(45) NULL,
	name VARCHAR(150) NULL,
	post VARCHAR(100) NULL,
	phone VARCHAR(45) NULL,
	email VARCHAR(100) NULL,
	comment TEXT NULL,
	password_hash VARCHAR(255) NULL,
	is_account_admin TINYINT(1) NOT NULL DEFAULT 0,
	multi_ip TINYINT(1) NOT NULL DEFAULT 0,
	account_id INT NULL,
	client_id INT NULL,
	FOREIGN KEY (account_id) REFERENCES accounts (id),
	FOREIGN KEY (client_id) REFERENCES clients (id)
);

CREATE TABLE base_access (
	id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
	admin TINYINT(1) NOT NULL DEFAULT 0,
	read_only TINYINT(1) NOT NULL DEFAULT 0,
	torpedo TINYINT(1) NOT NULL DEFAULT 0,
	user_id INT NOT NULL,
	base_id INT NOT NULL,
	FOREIGN KEY (user_id) REFERENCES cloud_users (id),
	FOREIGN KEY (base_id) REFERENCES bases (id)
);

CREATE TABLE api_tokens (
	id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
	token VARCHAR(100) NULL,
	base_id INT NOT NULL,
	FOREIGN KEY (base_id) REFERENCES bases (id)
);

CREATE TABLE cloud_sessions (
	id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
	session_id VARCHAR(64) NULL,
	user_id INT NULL,
	base_id INT NULL,
	account_id INT NULL,
	is_closed TINYINT(1) NOT NULL DEFAULT 0,
	start_time DATETIME NOT NULL,
	end_time DATETIME NOT NULL,
	FOREIGN KEY (user_id) REFERENCES cloud_users (id),
	FOREIGN KEY (base_id) REFERENCES bases (id),
	FOREIGN KEY (account_id) REFERENCES accounts (id)
);

CREATE TABLE bug_reports (
	id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
	created DATETIME NOT NULL,
	last_update DATETIME NOT NULL,
	product_id INT NULL,
	edition VARCHAR(45) NULL,
	version VARCHAR(45) NULL,
	stack_trace TEXT NULL,
	description TEXT NULL,
	email TEXT NULL,
	count INT NOT NULL DEFAULT 0,
	status VARCHAR(20) NOT NULL,
	comments TEXT NULL,
	fixed_in_version VARCHAR(45) NULL,
	FOREIGN KEY (product_id) REFERENCES products (id)
);

CREATE TABLE bug_reports_messages (
	id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
	bug_reports_id INT NOT NULL,
	created DATETIME NOT NULL,
	email VARCHAR(100) NULL,
	user_name VARCHAR(100) NULL,
	messages TEXT NULL,
	db_name VARCHAR(100) NULL,
	log_file LONGTEXT NULL,
	FOREIGN KEY (bug_reports_id) REFERENCES bug_reports (id)
);

CREATE TABLE telemetry_statistics (
	id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
	last_update DATETIME NOT NULL,
	product VARCHAR(80) NULL,
	os VARCHAR(100) NULL,
	version VARCHAR(45) NULL,
	ip_address VARCHAR(45) NULL,
	counter TEXT NULL
);
